// Stand-in for the Boleto.Net library (namespace BoletoNet), which no registry serves: only the members that
// ManagmentBankSlip/GenerateBankSlip calls. Boleto.Valida() computes what a FEBRABAN bank slip carries: the 44-digit
// barcode (bank, currency 9, general check digit modulo 11, due-date factor counted from 1997-10-07 and starting
// again at 1000 on 2025-02-22, value in cents with 10 digits, the 25-digit free field of the bank), the 47-digit
// digitable line (three fields with modulo 10 digits, the general check digit, factor and value) and the our-number
// check digit. Free fields after the banks' layouts: Banco do Brasil (convênio of 4, 6 or 7 digits), Santander,
// Caixa (SIGCB), Itaú, Bradesco, Sicredi and Sicoob. BS2 (218), whose layout is not known here, gets a generic free
// field: agency (4), account (8), our number (11), wallet (2), with an our-number digit modulo 11.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BoletoNet
{
    public class Boleto
    {
        public DateTime DataVencimento { get; set; }
        public string NossoNumero { get; set; }
        public string NumeroDocumento { get; set; }
        public DateTime DataDocumento { get; set; }
        public DateTime DataProcessamento { get; set; }
        public string TipoModalidade { get; set; }
        public decimal ValorBoleto { get; set; }
        public int TotalParcela { get; set; }
        public int NumeroParcela { get; set; }
        public string Carteira { get; set; }
        public Cedente Cedente { get; set; }
        public EspecieDocumento EspecieDocumento { get; set; }
        public Sacado Sacado { get; set; }
        public string LocalPagamento { get; set; }
        public IList<Instrucao> Instrucoes { get; set; } = new List<Instrucao>();
        public CodigoBarra CodigoBarra { get; } = new CodigoBarra();
        public string DigitoNossoNumero { get; private set; }

        // Set by the BoletoBancario that holds the slip.
        internal short CodigoBanco { get; set; }

        /// <summary>
        /// Checks the slip and computes the our-number digit, the barcode and the digitable line.
        /// </summary>
        public void Valida()
        {
            if (ValorBoleto < 0 || ValorBoleto > 99999999.99m)
                throw new ArgumentException("Valor do boleto fora do limite de 10 dígitos");
            if (string.IsNullOrWhiteSpace(NossoNumero))
                throw new ArgumentException("Nosso número não informado");

            var campoLivre = CampoLivre();
            var fatorValor = FatorVencimento(DataVencimento).ToString("0000")
                + ((long)Math.Round(ValorBoleto * 100, MidpointRounding.AwayFromZero)).ToString("0000000000");
            var semDigito = CodigoBanco.ToString("000") + "9" + fatorValor + campoLivre;
            var digito = 11 - Modulo11(semDigito, 9);
            var digitoGeral = digito > 9 ? "1" : digito.ToString();
            CodigoBarra.Codigo = semDigito.Substring(0, 4) + digitoGeral + semDigito.Substring(4);

            var campo1 = semDigito.Substring(0, 4) + campoLivre.Substring(0, 5);
            var campo2 = campoLivre.Substring(5, 10);
            var campo3 = campoLivre.Substring(15, 10);
            campo1 += Modulo10(campo1);
            campo2 += Modulo10(campo2);
            campo3 += Modulo10(campo3);
            CodigoBarra.LinhaDigitavel = $"{campo1.Substring(0, 5)}.{campo1.Substring(5)} {campo2.Substring(0, 5)}.{campo2.Substring(5)} " +
                $"{campo3.Substring(0, 5)}.{campo3.Substring(5)} {digitoGeral} {fatorValor}";
        }

        /// <summary>
        /// Days from 1997-10-07; after 9999 (2025-02-21) the count starts again at 1000.
        /// </summary>
        static int FatorVencimento(DateTime data)
        {
            var fator = (data.Date - new DateTime(1997, 10, 7)).Days;
            while (fator > 9999)
                fator -= 9000;
            return fator;
        }

        /// <summary>
        /// The 25 digits each bank lays out; NossoNumero takes the full form the bank uses.
        /// </summary>
        string CampoLivre()
        {
            var cedente = Cedente ?? new Cedente();
            var conta = cedente.ContaBancaria ?? new ContaBancaria();
            var carteira = Carteira ?? cedente.Carteira;
            string livre;

            switch (CodigoBanco)
            {
                case 1: // Banco do Brasil: the our number starts with the convênio.
                    var convenio = cedente.Convenio.ToString();
                    if (convenio.Length != 4 && convenio.Length != 6 && convenio.Length != 7)
                        throw new ArgumentException("Convênio do Banco do Brasil deve ter 4, 6 ou 7 dígitos");
                    var sequencia = Digitos(NossoNumero);
                    if (sequencia.Length > (convenio.Length == 7 ? 10 : 11 - convenio.Length) && sequencia.StartsWith(convenio))
                        sequencia = sequencia.Substring(convenio.Length);
                    NossoNumero = convenio + Numero(sequencia, convenio.Length == 7 ? 10 : 11 - convenio.Length, "Nosso número");
                    // A 17-digit our number (convênio of 7) has no check digit.
                    DigitoNossoNumero = convenio.Length == 7 ? "" : DigitoModulo11(NossoNumero, 9, "X", "0");
                    return convenio.Length == 7
                        ? "000000" + NossoNumero + Numero(carteira, 2, "Carteira")
                        : NossoNumero + Numero(conta.Agencia, 4, "Agência") + Numero(conta.Conta, 8, "Conta") + Numero(carteira, 2, "Carteira");

                case 33: // Santander
                    NossoNumero = Numero(NossoNumero, 12, "Nosso número");
                    var resto = Modulo11(NossoNumero, 9);
                    DigitoNossoNumero = resto < 2 ? "0" : (11 - resto).ToString();
                    return "9" + Numero(cedente.Codigo, 7, "Código do beneficiário") + NossoNumero + DigitoNossoNumero + "0" + Numero(carteira, 3, "Carteira");

                case 104: // Caixa (SIGCB): our number of 17 digits, 1 = registered, 4 = issued by the beneficiary.
                    var nossoNumero = Digitos(NossoNumero);
                    NossoNumero = nossoNumero.Length == 17 ? nossoNumero : "14" + Numero(nossoNumero, 15, "Nosso número");
                    DigitoNossoNumero = DigitoModulo11(NossoNumero, 9, "0", "0");
                    var beneficiario = Numero(cedente.Codigo, 6, "Código do beneficiário");
                    livre = beneficiario + DigitoModulo11(beneficiario, 9, "0", "0") + NossoNumero.Substring(2, 3) + NossoNumero[0]
                        + NossoNumero.Substring(5, 3) + NossoNumero[1] + NossoNumero.Substring(8, 9);
                    return livre + DigitoModulo11(livre, 9, "0", "0");

                case 341: // Itaú: the our-number digit (DAC) is modulo 10.
                    NossoNumero = Numero(NossoNumero, 8, "Nosso número");
                    var agenciaConta = Numero(conta.Agencia, 4, "Agência") + Numero(conta.Conta, 5, "Conta");
                    carteira = Numero(carteira, 3, "Carteira");
                    var soCarteira = new[] { "126", "131", "146", "150", "168" }.Contains(carteira);
                    DigitoNossoNumero = Modulo10((soCarteira ? "" : agenciaConta) + carteira + NossoNumero).ToString();
                    return carteira + NossoNumero + DigitoNossoNumero + agenciaConta + Modulo10(agenciaConta) + "000";

                case 237: // Bradesco: our-number digit modulo 11 with weights 2 to 7, "P" for remainder 1.
                    NossoNumero = Numero(NossoNumero, 11, "Nosso número");
                    carteira = Numero(carteira, 2, "Carteira");
                    DigitoNossoNumero = DigitoModulo11(carteira + NossoNumero, 7, "P", "0");
                    return Numero(conta.Agencia, 4, "Agência") + carteira + NossoNumero + Numero(conta.Conta, 7, "Conta") + "0";

                case 748: // Sicredi: our number yy + byte 2 + sequence (5); code = cooperative (4) + post (2) + beneficiary (5).
                    var codigo = Numero(cedente.Codigo, 11, "Código do beneficiário");
                    var numero = Digitos(NossoNumero);
                    NossoNumero = numero.Length >= 8 ? numero.Substring(0, 8)
                        : DataDocumento.ToString("yy") + "2" + Numero(numero.Length > 5 ? numero.Substring(numero.Length - 5) : numero, 5, "Nosso número");
                    DigitoNossoNumero = DigitoModulo11(codigo + NossoNumero, 9, "0", "0");
                    livre = "11" + NossoNumero + DigitoNossoNumero + codigo + (ValorBoleto > 0 ? "1" : "0") + "0";
                    var restoLivre = Modulo11(livre, 9);
                    return livre + (restoLivre < 2 ? 0 : 11 - restoLivre);

                case 756: // Sicoob: our-number digit with the weights 3197 over cooperative, client (10) and our number.
                    NossoNumero = Numero(NossoNumero, 7, "Nosso número");
                    var cooperativa = Numero(conta.Agencia, 4, "Agência");
                    var cliente = Numero(cedente.Codigo, 7, "Código do beneficiário");
                    var sequenciaSicoob = cooperativa + cliente.PadLeft(10, '0') + NossoNumero;
                    var soma = sequenciaSicoob.Select((c, i) => (c - '0') * ("3197"[i % 4] - '0')).Sum();
                    DigitoNossoNumero = (soma % 11 < 2 ? 0 : 11 - soma % 11).ToString();
                    var modalidade = string.IsNullOrWhiteSpace(TipoModalidade) ? "01" : TipoModalidade;
                    return Numero(carteira, 1, "Carteira") + cooperativa + Numero(modalidade, 2, "Modalidade") + cliente
                        + NossoNumero + DigitoNossoNumero + Numero(NumeroParcela.ToString(), 3, "Parcela");

                case 218: // BS2: generic free field (the bank's own layout is not known here).
                    NossoNumero = Numero(NossoNumero, 11, "Nosso número");
                    DigitoNossoNumero = DigitoModulo11(NossoNumero, 9, "0", "0");
                    return Numero(conta.Agencia, 4, "Agência") + Numero(conta.Conta, 8, "Conta") + NossoNumero + Numero(carteira, 2, "Carteira");

                default:
                    throw new NotImplementedException($"Banco {CodigoBanco} não implementado");
            }
        }

        static string Digitos(string valor) => new string((valor ?? "").Where(char.IsDigit).ToArray());

        /// <summary>
        /// The digits of a field, zeros on the left; a field longer than the layout is an error.
        /// </summary>
        static string Numero(string valor, int tamanho, string campo)
        {
            var digitos = Digitos(valor);
            if (digitos.Length > tamanho)
                throw new ArgumentException($"{campo} com mais de {tamanho} dígitos");
            return digitos.PadLeft(tamanho, '0');
        }

        /// <summary>
        /// Remainder of the sum of the digits times 2, 3, ... up to pesoMaximo, from the right.
        /// </summary>
        static int Modulo11(string numero, int pesoMaximo)
        {
            int soma = 0, peso = 2;
            for (var i = numero.Length - 1; i >= 0; i--)
            {
                soma += (numero[i] - '0') * peso;
                peso = peso == pesoMaximo ? 2 : peso + 1;
            }
            return soma % 11;
        }

        /// <summary>
        /// 11 less the remainder; remainder 1 gives digitoDez and remainder 0 gives digitoOnze.
        /// </summary>
        static string DigitoModulo11(string numero, int pesoMaximo, string digitoDez, string digitoOnze)
        {
            var digito = 11 - Modulo11(numero, pesoMaximo);
            return digito == 10 ? digitoDez : digito == 11 ? digitoOnze : digito.ToString();
        }

        /// <summary>
        /// Digits times 2, 1, 2, ... from the right, products over 9 summed by their digits.
        /// </summary>
        static int Modulo10(string numero)
        {
            int soma = 0, peso = 2;
            for (var i = numero.Length - 1; i >= 0; i--)
            {
                var produto = (numero[i] - '0') * peso;
                soma += produto > 9 ? produto - 9 : produto;
                peso = 3 - peso;
            }
            return (10 - soma % 10) % 10;
        }
    }

    public class CodigoBarra
    {
        public string Codigo { get; set; }
        public string LinhaDigitavel { get; set; }
    }

    public class Instrucao
    {
        public string Descricao { get; set; }
    }

    public class Cedente
    {
        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public string Codigo { get; set; }
        public int DigitoCedente { get; set; }
        public long Convenio { get; set; }
        public bool MostrarCNPJnoBoleto { get; set; }
        public ContaBancaria ContaBancaria { get; set; }
        public string Carteira { get; set; }
    }

    public class ContaBancaria
    {
        public string Agencia { get; set; }
        public string DigitoAgencia { get; set; }
        public string Conta { get; set; }
        public string DigitoConta { get; set; }
        public string OperacaConta { get; set; }
    }

    public class EspecieDocumento
    {
        public EspecieDocumento(int codigoBanco, string codigo)
        {
            CodigoBanco = codigoBanco;
            Codigo = codigo;
        }

        public int CodigoBanco { get; }
        public string Codigo { get; }
    }

    public class Sacado
    {
        public string CPFCNPJ { get; set; }
        public string Nome { get; set; }
        public Endereco Endereco { get; set; }
    }

    public class Endereco
    {
        public string End { get; set; }
        public string Bairro { get; set; }
        public string Cidade { get; set; }
        public string CEP { get; set; }
        public string UF { get; set; }
    }

    /// <summary>
    /// Gives the slip its bank.
    /// </summary>
    public class BoletoBancario
    {
        private short _codeBank;
        private Boleto _boleto;

        public short CodeBank
        {
            get => _codeBank;
            set { _codeBank = value; if (_boleto != null) _boleto.CodigoBanco = value; }
        }

        public Boleto Boleto
        {
            get => _boleto;
            set { _boleto = value; if (value != null) value.CodigoBanco = _codeBank; }
        }
    }
}
