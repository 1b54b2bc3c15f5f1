// Stand-in for the Rg.Plugins.Popup package (not served by any registry): popup pages on a real stack
// above the application's pages. There is no renderer: the pages are plain Xamarin.Forms objects that the
// device stand-in shows; the animations only hold their settings.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// Does nothing here; the package's Init sets itself up for the given context before popups
        /// can be shown.
        /// </summary>
        public static void Init(object context) { }

        // Back key: the top popup handles it (or is closed); without popups the handler runs.
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count == 0)
            {
                backPressedHandler?.Invoke();
                return false;
            }
            var top = stack[stack.Count - 1];
            if (!top.SendBackButtonPressed())
                PopupNavigation.Instance.RemovePageAsync(top);
            return true;
        }
    }
}

namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions { Center, Left, Right, Top, Bottom }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupAnimation
    {
        void Preparing(View content, PopupPage page);
        void Disposing(View content, PopupPage page);
        Task Appearing(View content, PopupPage page);
        Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Animations
{
    using Rg.Plugins.Popup.Contracts;
    using Rg.Plugins.Popup.Enums;

    public class ScaleAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; }
        public MoveAnimationOptions PositionOut { get; set; }
        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
        public uint DurationIn { get; set; } = 200;
        public uint DurationOut { get; set; } = 200;
        public Easing EasingIn { get; set; }
        public Easing EasingOut { get; set; }
        public bool HasBackgroundAnimation { get; set; } = true;

        public void Preparing(View content, PopupPage page) { }
        public void Disposing(View content, PopupPage page) { }
        public Task Appearing(View content, PopupPage page) => Task.CompletedTask;
        public Task Disappearing(View content, PopupPage page) => Task.CompletedTask;
    }
}

namespace Rg.Plugins.Popup.Pages
{
    using Rg.Plugins.Popup.Contracts;

    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), new ScaleAnimation());

        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }
    }
}

namespace Rg.Plugins.Popup.Services
{
    using Rg.Plugins.Popup.Pages;

    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
        Task PopAllAsync(bool animate = true);
        Task RemovePageAsync(PopupPage page, bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    internal class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> _stack = new List<PopupPage>();
        readonly Dictionary<PopupPage, Task> _closing = new Dictionary<PopupPage, Task>();

        public IReadOnlyList<PopupPage> PopupStack => _stack.AsReadOnly();

        /// <summary>
        /// The animate flag is ignored here and in the other calls; in the package it decides
        /// whether the page's Animation runs when the page is pushed or removed.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_stack.Contains(page))
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            page.Parent = (Element)Application.Current?.MainPage ?? Application.Current; // as on Android: navigation from a popup goes through the main page
            _stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            return RemovePageAsync(_stack[_stack.Count - 1], animate);
        }

        public async Task PopAllAsync(bool animate = true)
        {
            if (_stack.Count == 0)
                throw new IndexOutOfRangeException("No Page in PopupStack");
            while (_stack.Count > 0)
                await RemovePageAsync(_stack[_stack.Count - 1], animate);
        }

        // As in the package, a page leaves the stack when its dismissal ends (a later turn of the UI thread, where its
        // animation would run): until then it is still the top page, and a second pop or remove waits for the same
        // dismissal instead of closing the page below.
        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!_stack.Contains(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            return _closing.TryGetValue(page, out var closing) ? closing : _closing[page] = Close(page);
        }

        async Task Close(PopupPage page)
        {
            await Task.Yield();
            _stack.Remove(page);
            _closing.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    using Rg.Plugins.Popup.Pages;

    public static class NavigationExtension
    {
        public static Task PushPopupAsync(this INavigation navigation, PopupPage page, bool animate = true)
            => PopupNavigation.Instance.PushAsync(page, animate);

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
            => PopupNavigation.Instance.PopAsync(animate);
    }
}
