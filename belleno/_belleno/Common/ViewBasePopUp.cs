/*
 * Base popup page for the app's popups, with the same shared helpers as ViewBase plus a
 * ServiceFile. The constructor stops background taps from closing the popup and sets a centred
 * scale animation: in at scale 1 over 500 ms, out to 0.7. Back and Back_Clicked pop the top of the
 * popup stack, and CloseAllPopup_Clicked pops the whole stack. The loading helpers push and pop a
 * Loading popup on that same stack.
 */
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using _belleno.Custom;
using _belleno.Repository;
using _belleno.Service;
using Rg.Plugins.Popup.Services;
using _belleno.View.Common;
using Xamarin.Forms;
using System;



namespace _belleno.Common
{
    public class ViewBasePopUp : PopupPage
    {
        protected bool _hasData = true;

        protected int _rowCount = 15;

        protected int _offset = 0;

        protected string _searchr;

        protected Messages _messages = new Messages();

        protected TapGestureRecognizer _tapVoltar = new TapGestureRecognizer();

        protected AnimationEffect _animation = new AnimationEffect();

        protected RepositoryLogApp _repositoryLogApp = new RepositoryLogApp();

        protected ServiceApp _serviceApp = new ServiceApp();

        protected ServiceFile _serviceFile = new ServiceFile();

        public ViewBasePopUp()
        {
            CloseWhenBackgroundIsClicked = false; 
            Animation = new Rg.Plugins.Popup.Animations.ScaleAnimation
            {
                PositionIn = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Center,
                PositionOut = Rg.Plugins.Popup.Enums.MoveAnimationOptions.Center,
                ScaleIn = 1,
                ScaleOut = 0.7,
                DurationIn = 500
            };
        }

        protected async Task StarLoading()
        {
            await PopupNavigation.Instance.PushAsync(new _belleno.View.Common.Loading(), true);
        }

        /// <summary>
        /// Pops the top popup, whatever it is, when the stack is non-empty; it is public, so code
        /// outside the subclasses can call it.
        /// </summary>
        public async Task CloseLoadingForce()
        {
            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        protected async Task EndLoading(bool alert = false, string mensagem = "Ação realizada com sucesso", bool vibrar = false)
        {
            if (alert)
            {
                // Here the alert is awaited before the popup is popped.
                await _messages.Show(mensagem, vibrar, Enums.ETypeAlert.Warning);
            }

            if (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                await PopupNavigation.Instance.PopAsync(true);
            }
        }

        protected async Task EndLoading(bool apiCheck)
        {
            // With apiCheck, missing internet access leaves the top popup open; both pops here run
            // without checking the stack count.
            if (apiCheck)
            {
                //Sem acesso a internet não consegue atualizar os itens quando for retorno para listagem de algo.
                if(!Session.StatusSync.NoInternetAccess)
                {
                    await PopupNavigation.Instance.PopAsync(true);
                }
            }
            else
            {
               await PopupNavigation.Instance.PopAsync(true);
            }
        }

        protected async void Back_Clicked(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            Back();
        }

        protected async void CloseAllPopup_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAllAsync(true);
        }

        protected async void Back()
        {
           // Pops the top popup, which is this page only when nothing sits above it.
           await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
