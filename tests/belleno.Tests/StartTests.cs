/*
 * Drives the app end to end through AppHarness, reading screens as text in which each page appears
 * under an "== Name" heading. Controls are found by their caption, placeholder or name, and
 * WaitFor returns the screen once the given text shows up. Each test builds its own harness and
 * disposes it with using. AppHarness.Store is static, which lets a test check data behind the UI.
 */
using Xunit;

namespace belleno.Tests
{
    // The start (MainActivity on the device) and the screens App opens.
    public class StartTests
    {
        [Fact]
        public void LoginAsksForTheDataWhenTheEmailIsEmpty()
        {
            using var app = new AppHarness();

            Assert.Contains("== Login", app.Phone.Screen());
            app.Phone.Tap("Entrar");

            Assert.Contains("Informe os dados e tente novamente", app.Phone.WaitFor("Informe os dados"));
        }

        [Fact]
        public void SignedInUserSyncsSeesTheDashboardAndIsKeptAcrossARestart()
        {
            using var app = new AppHarness();

            // SignIn returns the screen it ends on, which must show the company's fantasy name.
            Assert.Contains("LabelNameFantasy \"Loja da Ana\"", app.SignIn());

            // After the restart the dashboard appears without a new sign-in, which shows the
            // session was kept.
            app.Restart();

            var screen = app.Phone.WaitFor("Loja da Ana");
            Assert.Contains("== MainPage", screen);
        }

        [Fact]
        public void WrongPasswordShowsTheLoginError()
        {
            using var app = new AppHarness();

            app.Phone.Type("EntryEmail", "ana@example.com");
            app.Phone.Tap("Fechar");
            app.Phone.Type("EntryPassword", "errada");

            Assert.Contains("Erro ao tentar logar", app.Phone.WaitFor("Erro ao tentar logar"));
        }

        [Fact]
        public void GuestSignsUpAndLandsOnTheDashboardOfTheNewCompany()
        {
            using var app = new AppHarness();

            app.Phone.Tap("Cadastre-se e teste grátis");
            app.Phone.WaitFor("Informe seu nome");
            app.Phone.Type("Informe seu nome", "Carla Mendes");
            app.Phone.Type("Seu e-mail", "carla.mendes@example.com");
            app.Phone.Type("(xx) x xxxx-xxxx", "11987651234");
            app.Phone.Tap("LabelSelectPlan");
            app.Phone.WaitIdle();
            // Choosing item 0 in LW picks the plan, and the WaitIdle calls around it let the list
            // load and the choice settle before the next tap.
            app.Phone.Item("LW", 0);
            app.Phone.WaitIdle();
            app.Phone.Tap("Entrar e testar grátis");

            Assert.Contains("Sincronizado com sucesso", app.Phone.WaitFor("Sincronizado com sucesso"));
            app.Phone.Tap("Fechar");
            app.Phone.WaitFor("== PopWelcomGuest");
            // The welcome popup needs five "Próximo" taps before "Explorar o 360" can be tapped.
            for (int step = 0; step < 5; step++)
                app.Phone.Tap("Próximo");
            app.Phone.Tap("Explorar o 360");
            Assert.Contains("LabelNameFantasy \"Carla Mendes\"", app.Phone.WaitFor("== MainPage"));
            // The UI check alone isn't enough, so this confirms the sign-up also created a company
            // with that email in the harness's store.
            Assert.NotNull(AppHarness.Store.CompanyByEmail("carla.mendes@example.com"));
        }
    }
}
