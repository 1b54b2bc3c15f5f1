/*
 * Declares the fixed value sets shared across the program as enums nested inside one holder class,
 * so they are referred to as Enums.EProfile, Enums.EBankSlipStatus and so on. Many members carry a
 * System.ComponentModel.DataAnnotations.Display attribute whose Description, and sometimes
 * ShortName, holds Portuguese text for the user; that text is only reachable through reflection on
 * the member's field. Several enums skip numbers or do not start at zero. A cast from an unlisted
 * integer, or an unset field, can therefore hold a value with no name and no Display text.
 */
namespace _belleno.Common
{
    /// <summary>
    /// Holds no fields or methods of its own; it only groups the nested enums. Because it is not
    /// static it can be instantiated, but an instance carries nothing.
    /// </summary>
    public class Enums
    {
        /// <summary>
        /// Description is the only Display property set here, so code that reads ShortName for
        /// these members gets null.
        /// </summary>
        public enum ECompanyTypePayment
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Boleto")]
            BankSlip = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cartão de crédito")]
            CreditCard = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Avulso")]
            Loose = 2,
        }
        /// <summary>
        /// ShortName differs from Description for AmericanExpress ("Amex") and Mastercard
        /// ("Master"). Code that matches a card brand by text must pick the same property the
        /// stored text was built from.
        /// </summary>
        public enum ECreditCardType
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "American Express", ShortName = "Amex")]
            AmericanExpress = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Diners Club", ShortName = "DinersClub")]
            DinersClub = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Discover", ShortName = "Discover")]
            Discover = 2,
            /// <summary>
            /// This Description is what reflection returns for JCB; the member name and its Display
            /// text do not match, so lookups by name and by Description give different strings.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Hipercard", ShortName = "Hipercard")]
            JCB = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "Mastercard", ShortName = "Master")]
            Mastercard = 4,
            [System.ComponentModel.DataAnnotations.Display(Description = "Visa", ShortName = "Visa")]
            Visa = 5,
            [System.ComponentModel.DataAnnotations.Display(Description = "Visa MasterCard", ShortName = "VisaMasterCard")]
            VisaMasterCard = 6,
            [System.ComponentModel.DataAnnotations.Display(Description = "Invalid", ShortName = "Invalid")]
            Invalid = 7
        }
        /// <summary>
        /// The values are not contiguous: 0, 1, 99 and 360. A loop over 0..n or a range check such
        /// as value &lt; 4 misses None and Managment360. Enum.GetValues returns them in ascending
        /// value order: Administrator, Salesman, None, Managment360.
        /// </summary>
        public enum EProfile
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Administrador(a)")]
            Administrator = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Vendedor(a)")]
            Salesman = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Nenhum")]
            None = 99,
            [System.ComponentModel.DataAnnotations.Display(Description = "Gestão 360")]
            Managment360 = 360,
        }
        /// <summary>
        /// Numbering starts at 1, so default(EGuestOrigin), and any unset field of this type, is 0,
        /// which is not a member. ESaleOrigin below repeats the same names and values.
        /// </summary>
        public enum EGuestOrigin
        {
            Mobile = 1,
            Web = 2
        }
        /// <summary>
        /// Matches EGuestOrigin member for member (Mobile = 1, Web = 2), so an int cast between the
        /// two keeps the same name. Zero is likewise unnamed here.
        /// </summary>
        public enum ESaleOrigin
        {
            Mobile = 1,
            Web = 2
        }

        /// <summary>
        /// Values run 0 to 6 with no gaps and carry no Display text, so ToString() returns the
        /// English member name.
        /// </summary>
        public enum EPermission
        {
            ReadExternalStorage = 0,
            Camera = 1,
            Bluetooth = 2,
            WriteExternalStorage = 3,
            AccessNetworkState = 4,
            WriteUserDictionary = 5,
            /// <summary>
            /// Nothing is the highest value. A numeric range check against it, such as value &lt;
            /// Nothing, covers every other member.
            /// </summary>
            Nothing = 6
        }
        /// <summary>
        /// Administration and BankSlipLoose have Description text unrelated to their member names,
        /// so menus built from Description show that text rather than the names.
        /// </summary>
        public enum ETypeMenu
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Comercial")]
            Commercial = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Financeiro")]
            Financial = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Fiscal")]
            Fiscal = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Geral")]
            Geral = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "belleNo")]
            Administration = 4,
            [System.ComponentModel.DataAnnotations.Display(Description = "Boletos avulso")]
            BankSlipLoose = 5,
        }
        /// <summary>
        /// Values run 0 to 7 in order with no Display attribute, so ToString() returns only the
        /// member name.
        /// </summary>
        public enum EDirectTo
        {
            NewSale = 0,
            NewSaleClientSelected = 1,
            ListReposts = 2,
            ListaHistorySales = 3,
            ListaHistoryBankSlip = 4,
            Balance = 5,
            ReportReceivable = 6,
            Main = 7
        }

        /// <summary>
        /// Each value is written with the same digits as its Description, but C# reads 001 and 033
        /// as the plain integers 1 and 33; leading zeros are not kept and do not mean octal. So
        /// (int)BancoDoBrasil is 1, and only the Description gives the padded "001". Code that
        /// needs three digits must read Description or format with "D3".
        /// </summary>
        public enum EBanco
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "001")]
            BancoDoBrasil = 001,
            [System.ComponentModel.DataAnnotations.Display(Description = "033")]
            Santander = 033,
            [System.ComponentModel.DataAnnotations.Display(Description = "104")]
            Caixa = 104,
            [System.ComponentModel.DataAnnotations.Display(Description = "341")]
            Itau = 341,
            [System.ComponentModel.DataAnnotations.Display(Description = "237")]
            Bradesco = 237,
            [System.ComponentModel.DataAnnotations.Display(Description = "748")]
            Sicredi = 748,
            [System.ComponentModel.DataAnnotations.Display(Description = "756")]
            Sicoob = 756,
            [System.ComponentModel.DataAnnotations.Display(Description = "218")]
            BS2 = 218,
        }
        /// <summary>
        /// Numbering starts at 1, so an unset field of this type holds 0, which has no member name.
        /// </summary>
        public enum EClientType
        {
            LegalEntity = 1,
            NaturalPerson = 2
        }
        /// <summary>
        /// Each ShortName ends in ": " so that a number can be appended directly. For example,
        /// ShortName of Minutes followed by 15 gives "Min: 15". NoRemember's ShortName is a single
        /// space, so the same concatenation yields " 15" instead.
        /// </summary>
        public enum ETypeRemember
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Minutos", ShortName = "Min: ")]
            Minutes = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Horas", ShortName = "Horas: ")]
            Hours = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Dias", ShortName = "Dias: ")]
            Days = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "Sem lembrete", ShortName = " ")]
            NoRemember = 03
        }
        /// <summary>
        /// Only two members, 0 and 1, so default(ETypeProduct) is Product.
        /// </summary>
        public enum ETypeProduct
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Produto")]
            Product = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Serviço")]
            Service = 01

        }
        /// <summary>
        /// SimpleNational here is 1, while the member of the same name in ETaxRegime is 12. An int
        /// cast between the two enums turns one SimpleNational into an unrelated member.
        /// </summary>
        public enum ENatureTax
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Nenhum")]
            NotApply = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Simples Nacional")]
            SimpleNational = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Fixo")]
            Fix = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "Depósito em Juízo")]
            DepositInCourt = 03,
            [System.ComponentModel.DataAnnotations.Display(Description = "Exigibilidade suspensa por decisão judicial")]
            LiabilitySuspendedByCourtDecision = 04,
            [System.ComponentModel.DataAnnotations.Display(Description = "Exigibilidade suspensa por procedimento administrativo")]
            LiabilitySuspendedByAdministrativeProcedure = 05,
            [System.ComponentModel.DataAnnotations.Display(Description = "Isenção parcial.")]
            PartialExemption = 06
        }
        /// <summary>
        /// Values 0 to 12 are contiguous, but SimpleNational (12) is declared after
        /// SimpleNationalOverSublimit (10) and LTDA (11). Sorting by value and sorting by
        /// declaration order agree here, because 12 is also declared last.
        /// </summary>
        public enum ETaxRegime
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Nenhum")]
            NotApply = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Microempresa municipal")]
            MicroMucipal = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Estimativa")]
            Estimated = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "Sociedade de profissionais")]
            ProfessionalSociety = 03,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cooperativa")]
            Cooperative = 04,
            [System.ComponentModel.DataAnnotations.Display(Description = "Microempresário Individual (MEI)")]
            MEI = 05,
            [System.ComponentModel.DataAnnotations.Display(Description = "Microempresário e Empresa de Pequeno Porte, (ME EPP)")]
            ME_EPP = 06,
            [System.ComponentModel.DataAnnotations.Display(Description = "Lucro Real")]
            Real = 07,
            /// <summary>
            /// RealProfit's Description differs in meaning from its member name, so reports built
            /// from Description and from ToString() will not read alike.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Lucro Presumido")]
            RealProfit = 08,
            [System.ComponentModel.DataAnnotations.Display(Description = "Tributação Normal")]
            Normal = 09,
            [System.ComponentModel.DataAnnotations.Display(Description = "Simples nacional com excesso do sublimite")]
            SimpleNationalOverSublimit = 10,
            [System.ComponentModel.DataAnnotations.Display(Description = "Empresa de Responsabilidade Limitada")]
            LTDA = 11,
            [System.ComponentModel.DataAnnotations.Display(Description = "Simples nacional")]
            SimpleNational = 12
        }
        /// <summary>
        /// Values 0 to 8 are contiguous, and NotApply (0) is also the default for an unset field.
        /// </summary>
        public enum ETypeTribute
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Nenhum")]
            NotApply = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Isenta de ISS")]
            ExemptFromISS = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Imune")]
            Immune = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "Não Incidência no Município")]
            NoIncidenceMunicipal = 03,
            [System.ComponentModel.DataAnnotations.Display(Description = "Não Tributável")]
            NoTributed = 04,
            [System.ComponentModel.DataAnnotations.Display(Description = "Retida")]
            Withheld = 05,
            [System.ComponentModel.DataAnnotations.Display(Description = "Tributável dentro do município")]
            TaxableInMunicipal = 06,
            [System.ComponentModel.DataAnnotations.Display(Description = "Tributável fora do município")]
            TaxableOutMunicipal = 07,
            [System.ComponentModel.DataAnnotations.Display(Description = "Tributável dentro do município pelo tomador")]
            TaxableInMunicipalityBorrower = 08
        }


        /// <summary>
        /// Error (3) and NotRenerated (4) have nearly identical Description text, so a user-facing
        /// list cannot tell them apart by text alone. Compare the numeric value instead.
        /// </summary>
        public enum ENFSeStatus
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Pendente de envio")]
            Pending = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Não autorizada")]
            Unauthorized = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Autorizado o uso da NFS-e")]
            Authorized = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "NFS-e não gerada")]
            Error = 03,
            [System.ComponentModel.DataAnnotations.Display(Description = "Não gerada")]
            NotRenerated = 04,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cancelamento NFS-e homologado")]
            Canceled = 05,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cancelamento NFS-e não homologado")]
            NotCanceled = 06
        }

        /// <summary>
        /// Values are scattered (0, 92 to 99, 100 to 112, 198, 199, 204, 502, 539) and declared out
        /// of numeric order. Enum.GetValues returns them sorted by value, not in the order written.
        /// Zero is ErrorUnknown, so an unset status reads as that member.
        /// </summary>
        public enum EFiscalInvoiceStatus
        {
            /// <summary>
            /// NF-e não foi gerada
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "NF-e não gerada")]
            ErrorUnknown = 0,
            /// <summary>
            /// DupliCityFiscalInvoice (204) carries this same Description. Mapping Description text
            /// back to a member is therefore ambiguous for these two, and reverse lookups should
            /// use the number.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Autorizado o uso da NFe")]
            AutorizadoUsoFiscalInvoice = 100,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cancelamento NFe homologado")]
            CancelamentoDeFiscalInvoiceHomologado = 101,
            [System.ComponentModel.DataAnnotations.Display(Description = "Inutilização NFe homologado")]
            InutilizacaoDeNumberHomologado = 102,
            [System.ComponentModel.DataAnnotations.Display(Description = "NFe recebida com sucesso")]
            LoteRecebidoComSucesso = 103,
            [System.ComponentModel.DataAnnotations.Display(Description = "NFe processada")]
            LoteProcessado = 104,
            [System.ComponentModel.DataAnnotations.Display(Description = "NFe em processamento")]
            LoteEmProcessamento = 105,
            [System.ComponentModel.DataAnnotations.Display(Description = "NFe não localizada")]
            LoteNaoLocalizado = 106,
            [System.ComponentModel.DataAnnotations.Display(Description = "Servidor receita paralizado por curto prazo")]
            ServicoParalisadoMomentaneamenteCurtoPrazo = 108,
            [System.ComponentModel.DataAnnotations.Display(Description = "Servidor receita paralizado")]
            ServicoParalisadoSemPrevisao = 109,
            [System.ComponentModel.DataAnnotations.Display(Description = "Uso denegado")]
            UsoDenegado = 110,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cadastro com uma ocorrência")]
            ConsultaCadastroComUmaOcorrencia = 111,
            [System.ComponentModel.DataAnnotations.Display(Description = "Consulta cadastro mais de uma vez")]
            ConsultaCadastroComMaisDeUmaOcorrencia = 112,
            /// <summary>
            /// Declared here between 112 and 204 but valued 539. Code that assumes declaration
            /// order follows numeric order gets this member wrong.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Duplicidade de NFe")]
            DupliCityFiscalInvoiceKeyAccessDiferente = 539,
            [System.ComponentModel.DataAnnotations.Display(Description = "Autorizado o uso da NFe")]
            DupliCityFiscalInvoice = 204,
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro na chave de acesso")]
            ErroChaceDeAcesso = 502,
            /// <summary>
            /// The block from 99 down to 92 is declared in descending order. Enum.GetValues
            /// reverses it to run from NotRenerated (92) up to Reenviar (99).
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Reenviar")]
            Reenviar = 99,
            [System.ComponentModel.DataAnnotations.Display(Description = "Pendente de envio para a receita")]
            PendenteEnvio = 98,
            [System.ComponentModel.DataAnnotations.Display(Description = "Buscar NFe novamente")]
            BuscarFiscalInvoiceNovamente = 97,
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro na busca, consulte detalhes")]
            ErroBuscaNFe = 96,
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro no envio, consulte detalhes")]
            ErroEnvioNFe = 95,
            [System.ComponentModel.DataAnnotations.Display(Description = "NFe inutilizada")]
            Inutilizada = 94,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cancelamento NFe não homologado")]
            CancelamentoDeNFeNaoHomologado = 93,
            [System.ComponentModel.DataAnnotations.Display(Description = "NF-e não gerada")]
            NotRenerated = 92,
            /// <summary>
            /// These two members are valued 199 and 198, above the 100-series statuses but below
            /// 204, so a numeric range such as value &gt;= 100 &amp;&amp; value &lt; 200 includes
            /// them.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Sem parametros de impostos")]
            ErroSemParametrosImpostos = 199,
            [System.ComponentModel.DataAnnotations.Display(Description = "Um ou mais produtos sem parametros de impostos ou produtos com parâmetros duplicados")]
            ErroParametrosImpostosDuplicados = 198,

        }
        /// <summary>
        /// Values 3 to 8 are unassigned and NoApply is 9. A cast from any integer in that gap gives
        /// an unnamed value that has no Description.
        /// </summary>
        public enum ETypeFreight
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Por conta emitente")]
            ByIssuer = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Por conta do destinatário")]
            ByRecipient = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Por conta de terceiros")]
            ByOthers = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "Sem frete")]
            NoApply = 09
        }
        /// <summary>
        /// Values 0 to 5 are contiguous; SemGeracao (0) is also the default.
        /// </summary>
        public enum EFiscalInvoiceTipoImpressaDanfe
        {
            SemGeracao = 0,
            NormalRetrato = 1,
            NormalPaisagem = 2,
            Simplificado = 3,
            NFCe = 4,
            NFCeEmContingencia = 5
        }
        /// <summary>
        /// Starts at 1 and skips 8 before ContingenciaOffline (9). Both 0, the default, and 8
        /// therefore produce unnamed values.
        /// </summary>
        public enum EFiscalInvoiceTipoEmissao
        {
            Normal = 1,
            ContingenciaFS = 2,
            ContingenciaSCAN = 3,
            DPEC = 4,
            ContigenciaFSDA = 5,
            ContingenciaSVCAN = 6,
            ContingenciaSVCRS = 7,
            ContingenciaOffline = 9
        }
        /// <summary>
        /// Neither member is 0, so default(EFiscalInvoiceTipoNF) and an unset field are unnamed.
        /// Code must assign one of the two explicitly.
        /// </summary>
        public enum EFiscalInvoiceTipoNF
        {
            FiscalInvoice = 55,
            NFCe = 65
        }
        /// <summary>
        /// Two values, 0 and 1, so Entrada is also the default.
        /// </summary>
        public enum EFiscalInvoiceTypeDocumentFiscal
        {
            Entrada = 0,
            Saida = 1
        }
        /// <summary>
        /// Starts at 1, so 0, the default, is unnamed.
        /// </summary>
        public enum EFiscalInvoiceLocalDestinyOperation
        {
            Interna = 1,
            Interestadual = 2,
            Exterior = 3
        }
        /// <summary>
        /// Values are 31 and 32 rather than 0 and 1, so this enum cannot be cast to or from
        /// EFiscalInvoiceTypeDocumentFiscal by number. The two enums use the same member names with
        /// different numbers.
        /// </summary>
        public enum EFiscalInvoiceTypeOperation
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "ENTRADA")]
            Entrada = 31,
            [System.ComponentModel.DataAnnotations.Display(Description = "SAIDA")]
            Saida = 32
        }
        /// <summary>
        /// Starts at 1, so 0, the default, is unnamed.
        /// </summary>
        public enum EPolegasImpressoraBluetooth
        {
            ImpressaoEm3Polegadas = 1,
            ImpressaoEm4Polegadas = 2
        }

        /// <summary>
        /// Values 1 and 4 with nothing in between, so casts from 0, 2 or 3 give unnamed values.
        /// </summary>
        public enum EBoletoCaixa
        {
            Regitrada = 01,
            EmissaoPeloBenificario = 04,
        }

        /// <summary>
        /// Registered (1) and ManualGenerated (5) share both Description and ShortName, so a
        /// display of either shows the same text. ErrorUnknown is 0 and is therefore what an unset
        /// field reads as, even though it is declared near the end.
        /// </summary>
        public enum EBankSlipStatus
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Registrado", ShortName = "Reg.")]
            Registered = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Reenviar ao banco", ShortName = "Reenv.")]
            Resend = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Pendente envio para o banco", ShortName = "Pend.")]
            PendingRegister = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "Consultar detalhes", ShortName = "Erro")]
            Error = 4,
            [System.ComponentModel.DataAnnotations.Display(Description = "Registrado", ShortName = "Reg.")]
            ManualGenerated = 5,
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro desconhecido", ShortName = "Err.")]
            ErrorUnknown = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Boleto cancelado", ShortName = "Can.")]
            Canceled = 6,
            /// <summary>
            /// All is 9, leaving 7 and 8 unassigned, so casts from those give unnamed values with
            /// no Display text.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Todos", ShortName = "Todos")]
            All = 9,
        }

        /// <summary>
        /// Starts at 1, so 0, the default, is unnamed.
        /// </summary>
        public enum ESexType
        {
            Male = 1,
            Female = 2,
            NoAplly = 3
        }

        /// <summary>
        /// ErrorUnknown (0) has no ShortName, unlike every other member here. Code that reads
        /// ShortName for it gets null and falls back only if written to.
        /// </summary>
        public enum EBankSlipStatusPayment
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro desconhecido")]
            ErrorUnknown = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Liquidado", ShortName = "Pago")]
            Paid = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Aguardando pagamento", ShortName = "Aguard. pgto")]
            WaitingPay = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cancelado", ShortName = "Can.")]
            Cancel = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "Vencido", ShortName = "Venc.")]
            Overdue = 4,
            [System.ComponentModel.DataAnnotations.Display(Description = "Todos", ShortName = "Todos")]
            All = 5,
            /// <summary>
            /// ManualPaid (6) follows All (5), so All is not the highest value here. A check such
            /// as value &lt; All excludes ManualPaid along with All.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Display(Description = "Baixa manual", ShortName = "Bx man.")]
            ManualPaid = 6
        }

        /// <summary>
        /// Values 0 to 7 are contiguous, then 8 is skipped before All (9). Only All has a
        /// ShortName.
        /// </summary>
        public enum EStatusScheduled
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Agendando")]
            Scheduled = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Não visitado")]
            NoVisited = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Visita realizada")]
            Visited = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Não quis receber")]
            NotReceived = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "Reagendar")]
            NewScheduled = 4,
            [System.ComponentModel.DataAnnotations.Display(Description = "Visita realizada com venda")]
            VisitedWithSale = 5,
            [System.ComponentModel.DataAnnotations.Display(Description = "Não estava")]
            WasNot = 6,
            [System.ComponentModel.DataAnnotations.Display(Description = "Voltar outro dia")]
            RetunrOtherDay = 7,
            [System.ComponentModel.DataAnnotations.Display(Description = "Todos", ShortName = "Todos")]
            All = 9,
        }

        /// <summary>
        /// Values 0 to 3, so Week is the default for an unset field.
        /// </summary>
        public enum ETypeScheduled
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Semanal")]
            Week = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Quinzenal")]
            Biweekly = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Mensal")]
            Month = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Uma visita apenas")]
            One = 3
        }

        /// <summary>
        /// Values 0 to 2; Error (0) is the default, so an unset alert type reads as Error.
        /// </summary>
        public enum ETypeAlert
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro")]
            Error = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Aviso")]
            Warning = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Sucesso")]
            Success = 2
        }

        /// <summary>
        /// Values 0 to 2 with Display Description only; BySale (0) is the default.
        /// </summary>
        public enum ETypeBankSlip
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Boleto (venda)")]
            BySale = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Avulso via pedido")]
            LooseBySale = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Avulso")]
            Loose = 2
        }


        /// <summary>
        /// Shares GET, POST and PUT with EHTTPVerb at the same numbers 0 to 2, so int casts between
        /// the two keep the name. EHTTPVerb's extra value 3 has no counterpart here.
        /// </summary>
        public enum ETypeHTTPVerb
        {
            GET = 0,
            POST = 1,
            PUT = 2
        }

        public enum EHTTPVerb
        {
            GET = 0,
            POST = 1,
            PUT = 2,
            /// <summary>
            /// Value 3 exists only in EHTTPVerb. Casting it to ETypeHTTPVerb yields an unnamed
            /// value.
            /// </summary>
            DELTE = 3
        }

        /// <summary>
        /// Starts at 1, so an unset log type is 0, which is no member.
        /// </summary>
        public enum ELogType
        {
            Information = 1,
            Warning = 2,
            Exception = 3,
            JSON = 4,
            APP = 5
        }

        /// <summary>
        /// ErrorUnknown is 0 and declared last. An unset transfer status therefore reads as
        /// ErrorUnknown, not as one of the numbered outcomes.
        /// </summary>
        public enum EStatusTransferToOwner
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Realizada")]
            Success = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Aguardando confirmação")]
            WaitingConfirmation = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cancelada")]
            Cancel = 03,
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro desconhecido")]
            ErrorUnknown = 00
        }
        /// <summary>
        /// Values 0 to 6 are contiguous, though ErrorUnknown (0) and Deleted (6) are declared after
        /// Partial (5). Enum.GetValues lists them as 0, 1, 2, 3, 4, 5, 6.
        /// </summary>
        public enum EStatusAccountPayableReceivable
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Baixa total", ShortName = "Bx total")]
            Paid = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Baixa total com acrescimo", ShortName = "Bx total com acrec.")]
            PaidWithAdictionls = 02,
            [System.ComponentModel.DataAnnotations.Display(Description = "Aguardando pagamento", ShortName = "Aguar. pag.")]
            WaitingPayReceive = 03,
            [System.ComponentModel.DataAnnotations.Display(Description = "Cancelado", ShortName = "Canc.")]
            Cancel = 04,
            [System.ComponentModel.DataAnnotations.Display(Description = "Baixa parcial", ShortName = "Bx par.")]
            Partial = 05,
            [System.ComponentModel.DataAnnotations.Display(Description = "Erro desconhecido", ShortName = "Erro desc.")]
            ErrorUnknown = 00,
            [System.ComponentModel.DataAnnotations.Display(Description = "Excluído", ShortName = "Excluído")]
            Deleted = 06
        }

        /// <summary>
        /// Starts at 1, so 0, the default, is unnamed.
        /// </summary>
        public enum ERequestType
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Transferência automática")]
            Automatic = 01,
            [System.ComponentModel.DataAnnotations.Display(Description = "Solicitado transferência")]
            Solicited = 02
        }
        /// <summary>
        /// Values 0 to 5 are contiguous, and SimpleMEI (0) is the default. ControlBankSlip's
        /// Description ends in a trailing space, which is kept in any text built from it.
        /// </summary>
        public enum EPlans
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Simples + MEI")]
            SimpleMEI = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Controle + boletos ")]
            ControlBankSlip = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Controle + Notas fiscais")]
            ControlFiscalInvoice = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Controle Completo")]
            ControlComplet = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "Boletos avulsos")]
            LooseBankSlip = 4,
            [System.ComponentModel.DataAnnotations.Display(Description = "Completo meus boletos")]
            ControlCompletMyBankSlip = 5
        }

        /// <summary>
        /// Values 0 to 3; All (0) is the default, so an unset filter of this type reads as All.
        /// </summary>
        public enum ETypeReceivable
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "Todos")]
            All = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "Somente baixados")]
            Paid = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Somente pendente")]
            Pending = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Somente excluídos")]
            Delete = 3
        }
        /// <summary>
        /// Two values; IntervalDays (0) is the default.
        /// </summary>
        public enum ETypePaymentCondition
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "por intervalo de dias")]
            IntervalDays = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "por parcelas")]
            Installments = 1
        }

        /// <summary>
        /// Description holds the file extension in lower case without a leading dot. For example,
        /// XML gives "xml", so building a file name needs "." + Description. UNKNOWN (4) gives
        /// "desconhecido", which is not an extension.
        /// </summary>
        public enum ETypeFile
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "txt")]
            TXT = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "xml")]
            XML = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "xlsx")]
            XLSX = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "pdf")]
            PDF = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "desconhecido")]
            UNKNOWN = 4
        }

        /// <summary>
        /// No explicit values, so C# numbers the members 0 to 10 in declaration order: Sale is 0,
        /// Scheduled is 7 and NFSe is 10. Inserting a member anywhere but the end shifts every
        /// later number, including any that have already been stored.
        /// </summary>
        public enum ETypeFilter
        {
            Sale,
            FiscalInvoice,
            BanckSlip,
            Product,
            ProductToSale,
            SaleHistorySale,
            ReportInvoice,
            Scheduled,
            AccountReceivable,
            Client,
            NFSe
        }

        /// <summary>
        /// Values 0 to 4 are contiguous, and then Without jumps to 99. The default, 0, is
        /// LegalEntity, not Without, so an unset key type reads as LegalEntity.
        /// </summary>
        public enum ETypeKeyPIX
        {
            [System.ComponentModel.DataAnnotations.Display(Description = "CNPJ")]
            LegalEntity = 0,
            [System.ComponentModel.DataAnnotations.Display(Description = "CPF")]
            NaturalPerson = 1,
            [System.ComponentModel.DataAnnotations.Display(Description = "Celular")]
            Phone = 2,
            [System.ComponentModel.DataAnnotations.Display(Description = "Aleatória")]
            Random = 3,
            [System.ComponentModel.DataAnnotations.Display(Description = "E-mail")]
            Mail = 4,
            [System.ComponentModel.DataAnnotations.Display(Description = "Sem chave PIX")]
            Without = 99
        }
        /// <summary>
        /// Pages of the welcome tour, stored in Steps.Step.
        /// </summary>
        public enum ETypeSteps
        {
            /// <summary>
            /// Each StepN equals N, so an int step index casts straight to its member; for example,
            /// (ETypeSteps)3 is Step3. Indexes above 5 or below 0 produce unnamed values.
            /// </summary>
            Step0 = 0,
            Step1 = 1,
            Step2 = 2,
            Step3 = 3,
            Step4 = 4,
            Step5 = 5
        }
        /// <summary>
        /// Values 0 to 2 without Display text; Freight (0) is the default.
        /// </summary>
        public enum ETypeReport {
            Freight = 0,
            FreightClient = 1,
            FreightProduct = 2
        }
    }
}
