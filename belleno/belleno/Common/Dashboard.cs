/*
 * Builds the session's menu catalogue and the summary figures shown on the dashboard.
 * DadosDashboard first sets Session.Dashboard from the signed-in user's admin flag. It then
 * rebuilds Session.ListMenus through LoadListMenuReports, whose Visible flags read
 * Session.Dashboard, Session.Company and Session.ApplicationUser. Next it loads the stored
 * DashboardView, overwrites its access flags and counters (clients, products, sales, stock,
 * configured printers, visible reports) and hands it to ServiceApp.UpdateDataDashboard. The report
 * count reads the menu list built earlier in the same call, so the two steps must stay in that
 * order.
 */
using _belleno.Model.Global;
using _belleno.Repository;
using _belleno.Service;
using System.Collections.Generic;
using System.Linq;

namespace _belleno.Common
{
    /// <summary>
    /// Holds no state of its own. Both methods read and write the static Session members, so their
    /// results depend on what sign-in already put there.
    /// </summary>
    public static class Dashboard
    {
        /// <summary>
        /// Recomputes the dashboard flags and counters and passes them to the service.
        /// Session.ApplicationUser and Session.Company must be set beforehand. Both the
        /// ParametersMobile and dashboard tables need at least one row, since the first row of each
        /// is dereferenced without a check. Calling it again rebuilds the menu list and recounts
        /// every figure instead of adding to earlier values.
        /// </summary>
        public static void DadosDashboard()
        {
            ServiceApp service = new ServiceApp();
            Repository<Model.Commercial.Client> repositoryClient = new Repository<Model.Commercial.Client>();
            RepositoryProduct repositoryProduct = new RepositoryProduct();
            RepositoryDashboard repositoryDashboard = new RepositoryDashboard();
            RepositorySale repositorySales = new RepositorySale();
            Repository<Model.Administration.ParametersMobile> repositoryParameters = new Repository<Model.Administration.ParametersMobile>();

            // Read here but used only for the printer count. A missing row throws there, at the
            // first read of NamePrinterBluetooth.
            Model.Administration.ParametersMobile paraneters = repositoryParameters.GetFirst();

            // This must run before LoadListMenuReports. Every Visible flag built there reads
            // Session.Dashboard.HasAccess and IsAdmin, which follow the signed-in user as at
            // sign-in: admins have access to the company figures.
            Session.Dashboard = new DashboardView { IsAdmin = Session.ApplicationUser.IsAdmin, HasAccess = Session.ApplicationUser.IsAdmin };
            LoadListMenuReports();
            // A null result here would throw on the next line, since this is a precondition and
            // not a handled case. The stored row keeps the user's flags (theme, view mode, sync);
            // the access flags and the refresh request are set again here, so the next main page
            // loads its figures.
            DashboardView dashboardView = repositoryDashboard.GetFirst();
            // Whatever the stored row held, these take the current user's values. HasAccess equals
            // IsAdmin at this point because both came from the same user flag.
            dashboardView.IsAdmin = Session.Dashboard.IsAdmin;
            dashboardView.HasAccess = Session.Dashboard.HasAccess;
            dashboardView.UpdateDashboard = true;
            // Counts only visible report entries and leaves out the BankSlipLoose set, whose
            // report entries (codes 13, 20, 21, 22) repeat the Financial bank-slip reports.
            // Entries that set no Visible count only if ListMenu's default for Visible is true.
            // Example: a non-admin with bank slips enabled sees Financial reports 12 and 20 but
            // not 13, 21 or 22, so that group adds 2.
            dashboardView.QuantityReports = Session.ListMenus.Count(ew => ew.IsReport && ew.Visible && ew.TypeMenu != Enums.ETypeMenu.BankSlipLoose);
            dashboardView.PendingNotification = dashboardView.PendingNotification;
            dashboardView.SyncPending = dashboardView.SyncPending;
            dashboardView.QuantityClients = repositoryClient.GetCount(true);
            dashboardView.QuantityProduct = repositoryProduct.GetCount(true);
            dashboardView.QuantitySales = repositorySales.GetCount(null);
            // The stock query is skipped when there are no products, and the count is then 0. An
            // empty catalogue therefore never shows stock.
            dashboardView.QuantityStock = dashboardView.QuantityProduct > 0 ? repositoryProduct.GetCountStock() : 0;
            // Counts how many printer names are filled in, from 0 to 2. Both names set gives 2.
            // Bluetooth empty with Wi-Fi set passes the middle test and the innermost one, giving
            // 1. Bluetooth set with Wi-Fi empty fails the middle test, giving 1. Both empty passes
            // the middle test but fails the innermost, giving 0. Null and empty names count the
            // same.
            dashboardView.QuantityPrinters = string.IsNullOrEmpty(paraneters.NamePrinterBluetooth) || string.IsNullOrEmpty(paraneters.NamePrinterWifi) ? ((string.IsNullOrEmpty(paraneters.NamePrinterBluetooth) || !string.IsNullOrEmpty(paraneters.NamePrinterWifi)) ? (string.IsNullOrEmpty(paraneters.NamePrinterBluetooth) && !string.IsNullOrEmpty(paraneters.NamePrinterWifi)) ? 1 : 0 : 1) : 2;

            // Only this call carries the recomputed view onward. The local object is not assigned
            // to Session.Dashboard, which keeps just the two flags set at the top.
            service.UpdateDataDashboard(dashboardView);
        }

        /// <summary>
        /// Rebuilds the full menu catalogue in three runs: report entries, then the BankSlipLoose
        /// set, then the regular Commercial, Financial and Fiscal menus. Visibility is fixed when
        /// the list is built, so a change to company settings or user rights shows only after this
        /// runs again. Session.Dashboard must be set first, or the second entry throws when it
        /// reads HasAccess.
        /// </summary>
        public static void LoadListMenuReports()
        {
            // A new list replaces the old one, so repeated calls never duplicate entries.
            Session.ListMenus = new List<ListMenu>();
            // Entries that leave Visible unset take ListMenu's default. The same holds for every
            // later entry without it, including all of the BankSlipLoose set except Minha empresa.
            Session.ListMenus.Add(new ListMenu { Title = "Clientes", Description = "Consulta todos o clientes ativos e inativos", Icon = "\ue7fb", Order = 0, Code = 0, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });
            // HasAccess is set from IsAdmin before this runs, so entries gated by HasAccess and by
            // IsAdmin currently show to the same users. They differ only if HasAccess is ever set
            // on its own.
            Session.ListMenus.Add(new ListMenu { Title = "Top 30 clientes", Description = "Clientes que mais compram", Icon = "\ue85c", Order = 0, Code = 1, Visible = Session.Dashboard.HasAccess && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Clientes sem venda", Description = "Clientes sem pedido no belleNo", Icon = "\ue7fb", Order = 0, Code = 2, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true, Visible = !Session.Company.LooseFiscalInvoice });
            Session.ListMenus.Add(new ListMenu { Title = "Estoque", Description = "Acompanhe o estoque dos seus produtos online", Order = 0, Icon = "\ue97f", Code = 3, Visible = Session.Dashboard.HasAccess && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Produtos", Description = "Todos produtos ativos, inativos", Icon = "\ue0ee", Order = 0, Code = 4, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Top 30 produtos mais vendidos", Description = "Acompanhe os produtos que mais vendem", Icon = "\ue85c", Order = 0, Code = 5, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true, Visible = !Session.Company.LooseFiscalInvoice });
            // Code 19 is also used by the Commercial and BankSlipLoose Clientes entries below.
            // TypeMenu and IsReport are what set this report apart from them.
            Session.ListMenus.Add(new ListMenu { Title = "Aniversariantes do mês", Description = "Envie um parabêns e faça um preço especial aos seus clientes", Icon = "\ue7e9", Order = 0, Code = 19, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true, Visible = !Session.Company.LooseFiscalInvoice });
            Session.ListMenus.Add(new ListMenu { Title = "Produtos menos vendidos", Description = "Produtos com baixas vendas", Icon = "\ue0ee", Order = 0, Code = 6, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true, Visible = (Session.Dashboard.IsAdmin && !Session.Company.LooseFiscalInvoice) });
            Session.ListMenus.Add(new ListMenu { Title = "Produtos sem venda", Description = "Produtos com nenhuma pedido realizado", Icon = "\ue0ee", Order = 0, Code = 7, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true, Visible = !Session.Company.LooseFiscalInvoice });
            Session.ListMenus.Add(new ListMenu { Title = "Faturamento", Description = "Suas vendas, acompanhe por período", Icon = "\uf04b", Order = 0, Code = 9, Visible = Session.Dashboard.HasAccess && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Faturamento do dia", Description = "Seu farutamento do dia, por vendedor, condição de pagamento", Icon = "\uf04b", Order = 0, Code = 60, Visible = Session.Dashboard.HasAccess && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Comissão de vendas", Description = "Escolha o período e veja as comissões", Icon = "\uef63", Order = 0, Code = 91, Visible = Session.Dashboard.HasAccess && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Usuários 360", Description = "Cadastro de usuários, permissões etc.", Icon = "\uf02e", Order = 0, Code = 71, TypeMenu = Enums.ETypeMenu.Administration, Visible = Session.Dashboard.IsAdmin && !Session.Company.LooseFiscalInvoice });
            // Codes 410 and 411 recur in the BankSlipLoose set, and TypeMenu tells the copies
            // apart.
            Session.ListMenus.Add(new ListMenu { Title = "Minha empresa", Description = "Consulte, altere dados da minha empresa", Icon = "\ue89b", Code = 411, TypeMenu = Enums.ETypeMenu.Administration, Visible = Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Sobre o 360", Description = "informações sobre o 360", Icon = "\ue88e", Code = 410, TypeMenu = Enums.ETypeMenu.Administration });

            //bank slip
            Session.ListMenus.Add(new ListMenu { Title = "Boletos", Description = "Seus boletos pagos, vencidos, pagos com atraso etc.", Icon = "\ue86f", Order = 0, Code = 12, Visible = Session.Company.EnableBankSlip, TypeMenu = Enums.ETypeMenu.Financial, IsReport = true });
            // Bank-slip reports all need EnableBankSlip. The day's returns, overdue and manually
            // settled lists also need admin, while codes 12 and 20 do not. Codes 13, 20, 21 and 22
            // repeat in the BankSlipLoose set with no Visible condition.
            Session.ListMenus.Add(new ListMenu { Title = "Boletos retornos do dia", Description = "Veja de forma rápida os boletos pagos hoje", Icon = "\ue86f", Order = 0, Code = 13, Visible = Session.Company.EnableBankSlip && (Session.Dashboard.IsAdmin), TypeMenu = Enums.ETypeMenu.Financial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos vencidos", Description = "Acompanhe sua inadimplência", Icon = "\ue878", Order = 0, Code = 21, Visible = Session.Company.EnableBankSlip && (Session.Dashboard.IsAdmin), TypeMenu = Enums.ETypeMenu.Financial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos a vencer", Description = "Provisione os seus recebimentos via boleto", Icon = "\ue878", Order = 0, Code = 20, Visible = Session.Company.EnableBankSlip, TypeMenu = Enums.ETypeMenu.Financial, IsReport = true });
            // The only bank-slip report that is also hidden when LooseFiscalInvoice is set.
            Session.ListMenus.Add(new ListMenu { Title = "Boletos baixados manualmente", Description = "Boletos baixados manualmente", Icon = "\ue171", Order = 0, Code = 22, Visible = Session.Company.EnableBankSlip && (Session.Dashboard.IsAdmin) && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Financial, IsReport = true });

            Session.ListMenus.Add(new ListMenu { Title = "Despesas", Description = "Todas suas despesas por período", Icon = "\ue263", Order = 0, Code = 14, Visible = Session.Dashboard.IsAdmin && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Financial, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Margem de lucro bruto", Description = "Acompanhe sua margem de lucro bruto por pedido ou por produto", Icon = "\uf1b6", Order = 0, Code = 15, Visible = Session.Dashboard.IsAdmin && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Financial, IsReport = true });

            //fiscal
            Session.ListMenus.Add(new ListMenu { Title = "NF-e", Description = "Suas notas enviadas, cancelas etc.", Icon = "\ue873", Order = 0, Code = 16, Visible = Session.Company.EnableFiscalInvoice, TypeMenu = Enums.ETypeMenu.Fiscal, IsReport = true });
            // NF-e and NFS-e reports follow separate company switches, so either can show without
            // the other.
            Session.ListMenus.Add(new ListMenu { Title = "NFS-e", Description = "Suas notas enviadas, cancelas etc.", Icon = "\ue873", Order = 0, Code = 161, Visible = Session.Company.EnableNFSe, TypeMenu = Enums.ETypeMenu.Fiscal, IsReport = true });
            // Its TypeMenu is Commercial even though it is listed among the fiscal reports.
            Session.ListMenus.Add(new ListMenu { Title = "Carga", Description = "Sua carga a ser transportada por período e agrupado por cliente ou produto", Icon = "\ue558", Order = 0, Code = 18, Visible = Session.Dashboard.HasAccess && !Session.Company.LooseFiscalInvoice, TypeMenu = Enums.ETypeMenu.Commercial, IsReport = true });

            //BankSlipLoose
            Session.ListMenus.Add(new ListMenu { Title = "Minha empresa", Description = "Consulte, altere dados da minha empresa", Icon = "\ue89b", Code = 411, TypeMenu = Enums.ETypeMenu.BankSlipLoose, Visible = Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Sobre o 360", Description = "informações sobre o 360", Icon = "\ue88e", Code = 410, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            Session.ListMenus.Add(new ListMenu { Title = "Clientes", Description = "Gestão dos clientes, ativos, inativos etc.", Icon = "\ue7fb", Code = 19, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos retornos do dia", Description = "Veja de forma rápida os boletos pagos hoje", Icon = "\ue8df", Order = 0, Code = 13, TypeMenu = Enums.ETypeMenu.BankSlipLoose, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos vencidos", Description = "Acompanhe sua inadimplência", Icon = "\ue878", Order = 0, Code = 21, TypeMenu = Enums.ETypeMenu.BankSlipLoose, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos a vencer", Description = "Provisione os seus recebimentos via boleto", Icon = "\ue878", Order = 0, Code = 20, TypeMenu = Enums.ETypeMenu.BankSlipLoose, IsReport = true });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos baixados manualmente", Description = "Boletos baixados manualmente", Icon = "\ue171", Order = 0, Code = 22, TypeMenu = Enums.ETypeMenu.BankSlipLoose, IsReport = true });
            // Marked IsReport = false explicitly, like its Financial twin with code 11, so neither
            // adds to the dashboard's report count.
            Session.ListMenus.Add(new ListMenu { Title = "Saldo e transferência dos boletos pagos", Description = "Veja o seu saldo a ser regatado e solicite hoje mesmo", Icon = "\uf1b6", Code = 11, TypeMenu = Enums.ETypeMenu.BankSlipLoose, IsReport = false });
            Session.ListMenus.Add(new ListMenu { Title = "Contas para recebimento", Description = "transferir, contas para recebimentos", Icon = "\ue850", Code = 31, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            Session.ListMenus.Add(new ListMenu { Title = "Condição de pagamento", Description = "Condições de venda para seus clientes", Icon = "\ue850", Code = 27, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos", Description = "Acesse seus boletos", Icon = "\ue86f", Code = 29, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos avisos de cobrança padrão", Description = "Envio aviso sobre boletos a vencer e vencidos", Icon = "\ue7f7", Code = 361, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos instruções padrão", Description = "Defina as intruções padrão dos boletos", Icon = "\ue88e", Code = 36, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos juros, multa e desconto padrão", Description = "Defina os juros, multa e desconto dos boletos", Icon = "\ue06b", Code = 37, TypeMenu = Enums.ETypeMenu.BankSlipLoose });
            // Code 26 is reused by the Relatórios entry of each of the four groups, and only
            // TypeMenu differs between them.
            Session.ListMenus.Add(new ListMenu { Title = "Relatórios", Description = "Gerencie melhor o seu financeiro com os relatórios excluvisos", Icon = "\ue85c", Code = 26, TypeMenu = Enums.ETypeMenu.BankSlipLoose });

            // commercial
            Session.ListMenus.Add(new ListMenu { Title = "Clientes", Description = "Gestão dos clientes, ativos, inativos etc.", Icon = "\ue7fb", Code = 19, TypeMenu = Enums.ETypeMenu.Commercial });
            // Codes 20 and 21 here also name bank-slip reports above. These entries differ from
            // them by TypeMenu.
            Session.ListMenus.Add(new ListMenu { Title = "Marca", Description = "Suas marcas comercializadas", Icon = "\ue1bd", Order = 0, Visible = Session.Dashboard.IsAdmin, Code = 20, TypeMenu = Enums.ETypeMenu.Commercial });
            Session.ListMenus.Add(new ListMenu { Title = "Categoria", Description = "Crie, edite a categorias dos seus produtos", Icon = "\ue06b", Code = 21, TypeMenu = Enums.ETypeMenu.Commercial, Visible = Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Produto", Description = "Gerencie seu produtos", Icon = "\ue0ee", Code = 23, TypeMenu = Enums.ETypeMenu.Commercial });
            Session.ListMenus.Add(new ListMenu { Title = "Histórico comercial", Description = "Consulte suas ultimas vendas", Icon = "\ue889", Code = 25, TypeMenu = Enums.ETypeMenu.Commercial });
            Session.ListMenus.Add(new ListMenu { Title = "Relatórios", Description = "Vendas, faturamento, clientes etc.", Icon = "\ue85c", Code = 26, TypeMenu = Enums.ETypeMenu.Commercial });
            Session.ListMenus.Add(new ListMenu { Title = "Pedidos", Description = "Sua vendas", Icon = "\ue8cc", Code = 412, TypeMenu = Enums.ETypeMenu.Commercial });

            //financial
            Session.ListMenus.Add(new ListMenu { Title = "Condição de pagamento", Description = "Condições de venda para seus clientes", Icon = "\ue850", Code = 27, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Despesas", Description = "Controle e gerencie suas despesas", Icon = "\ue263", Code = 28, TypeMenu = Enums.ETypeMenu.Financial, Visible = !Session.Company.LooseFiscalInvoice });
            Session.ListMenus.Add(new ListMenu { Title = "Tipo de despesas", Description = "Tipos de despesas para lançamento", Icon = "\ue241", Code = 281, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.Dashboard.IsAdmin && !Session.Company.LooseFiscalInvoice });
            // Boletos under Financial needs only EnableBankSlip. The default notice, instruction
            // and interest settings that follow also need admin.
            Session.ListMenus.Add(new ListMenu { Title = "Boletos", Description = "Acesse seus boletos", Icon = "\ue86f", Code = 29, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.Company.EnableBankSlip });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos avisos de cobrança padrão", Description = "Envio aviso sobre boletos a vencer e vencidos", Icon = "\ue7f7", Code = 361, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.Company.EnableBankSlip && Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos instruções padrão", Description = "Defina as intruções padrão dos boletos", Icon = "\ue88e", Code = 36, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.Company.EnableBankSlip && Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Boletos juros, multa e desconto padrão", Description = "Defina os juros, multa e desconto dos boletos", Icon = "\uf04a", Code = 37, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.Company.EnableBankSlip && Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Relatórios", Description = "Gerencie melhor o seu financeiro com os relatórios excluvisos", Icon = "\ue85c", Code = 26, TypeMenu = Enums.ETypeMenu.Financial });
            // The only entry that reads a user permission other than the admin flag. It is also
            // hidden when LooseFiscalInvoice is set.
            Session.ListMenus.Add(new ListMenu { Title = "Contas a receber", Description = "Todos seus recebimentos em um único lugar", Icon = "\uef63", Code = 38, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.ApplicationUser.AllowAccountsReceivable && !Session.Company.LooseFiscalInvoice });
            // Unlike the BankSlipLoose copy, this one needs admin. It does not check
            // EnableBankSlip.
            Session.ListMenus.Add(new ListMenu { Title = "Saldo e resgate dos boletos pagos", Description = "Veja o seu saldo a ser regatado e solicite hoje mesmo", Icon = "\uf1b6", Code = 11, TypeMenu = Enums.ETypeMenu.Financial, IsReport = false, Visible = (Session.Dashboard.IsAdmin) });
            Session.ListMenus.Add(new ListMenu { Title = "Chaves PIX", Description = "Chaves PIX da empresa", Icon = "\ueaa3", Code = 30, TypeMenu = Enums.ETypeMenu.Financial, Visible = Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Contas para recebimento", Description = "resgate, contas para recebimentos", Icon = "\ue850", Code = 31, TypeMenu = Enums.ETypeMenu.Financial, Visible = (Session.Dashboard.IsAdmin) });

            //fiscal
            Session.ListMenus.Add(new ListMenu { Title = "NF-e", Description = "Consulte todas as NF-e emitidas", Icon = "\ue873", Code = 42, TypeMenu = Enums.ETypeMenu.Fiscal, Visible = Session.Company.EnableFiscalInvoice });
            Session.ListMenus.Add(new ListMenu { Title = "NFS-e", Description = "Consulte todas as NFs-e emitidas", Icon = "\ue873", Code = 43, TypeMenu = Enums.ETypeMenu.Fiscal, Visible = Session.Company.EnableNFSe });
            // Accounting and NF-e setup entries need both EnableFiscalInvoice and admin.
            Session.ListMenus.Add(new ListMenu { Title = "Minha contabilidade", Description = "Consulte dados da sua contabilidade", Icon = "\ue84f", Code = 41, TypeMenu = Enums.ETypeMenu.Fiscal, Visible = Session.Company.EnableFiscalInvoice && Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Impostos NF-e por NCM", Description = "Parametrize seus impostos por NCM", Icon = "\uf1b6", Code = 35, TypeMenu = Enums.ETypeMenu.Fiscal, Visible = Session.Company.EnableFiscalInvoice && Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Sequência NF-e (nota de produto)", Description = "Verifique e atualize a sequênica da NF-e", Icon = "\ue242", Code = 351, TypeMenu = Enums.ETypeMenu.Fiscal, Visible = Session.Company.EnableFiscalInvoice && Session.Dashboard.IsAdmin });
            // The service-invoice sequence checks EnableNFSe instead of EnableFiscalInvoice,
            // matching the NFS-e query entry above.
            Session.ListMenus.Add(new ListMenu { Title = "Sequência NFS-e (nota de serviço)", Description = "Verifique e atualize a sequênica da NFS-e", Icon = "\ue242", Code = 352, TypeMenu = Enums.ETypeMenu.Fiscal, Visible = Session.Company.EnableNFSe && Session.Dashboard.IsAdmin });
            Session.ListMenus.Add(new ListMenu { Title = "Relatórios", Description = "Todos os relatórios fiscais para gerenciar sua empresa", Icon = "\ue85c", Code = 26, TypeMenu = Enums.ETypeMenu.Fiscal });
            // Sending XMLs and DANFEs to the accountant uses the same two conditions as the other
            // NF-e setup entries.
            Session.ListMenus.Add(new ListMenu { Title = "Enviar NF-e para contabilidade", Description = "Escolha o período e envie para o seu contador todas os XMLs e DANFES", Icon = "\uea5e", Code = 17, TypeMenu = Enums.ETypeMenu.Fiscal, Visible = Session.Company.EnableFiscalInvoice && Session.Dashboard.IsAdmin });
        }
    }
}
