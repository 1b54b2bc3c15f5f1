/*
 * Shows a popup listing four schedule frequencies (one, week, biweekly, month) and flags the one
 * given to the constructor as current. Tapping a row closes the popup and then hands the tapped
 * item to whoever subscribed to the public callback. Cancel plays an animation on the tapped
 * element and closes without calling back.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectTypeScheduled : ViewBasePopUp
    {
        /// <summary>
        /// Invoked only after the popup has been popped. The argument is null if the tapped item is
        /// not a TypeScheduledView.
        /// </summary>
        public EventHandler<TypeScheduledView> CallbackEventHandlerSelectedTypeScheduled;

        ETypeScheduled _type;

        public PopUpSelectTypeScheduled(ETypeScheduled type)
        {
            InitializeComponent();
            _type = type;
            // Called after _type is assigned, because Load compares each row against it to set
            // IsCurrent.
            Load();
        }

        public void Load() 
        {

            List<TypeScheduledView> _datasource = new List<TypeScheduledView>
            {
                //0
                new TypeScheduledView
                {
                    TypeScheduled = ETypeScheduled.One,
                    IsCurrent = _type == ETypeScheduled.One,
                },
                //1
                new TypeScheduledView
                {
                    TypeScheduled = ETypeScheduled.Week,
                    IsCurrent = _type == ETypeScheduled.Week,
                },
                //2
                new TypeScheduledView
                {
                    TypeScheduled = ETypeScheduled.Biweekly,
                    IsCurrent = _type == ETypeScheduled.Biweekly,
                },
                //3
                new TypeScheduledView
                {
                    TypeScheduled = ETypeScheduled.Month,
                    IsCurrent = _type == ETypeScheduled.Month,
                }            
            };

            // Rows appear in the order built above, index 0 to 3.
            LW.ItemsSource = _datasource;
        }

        async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var asset = e.Item as TypeScheduledView;
            (sender as ListView).SelectedItem = null;
            // Awaiting the pop first means the handler runs once the popup is closed.
            await PopupNavigation.Instance.PopAsync(true);
            CallbackEventHandlerSelectedTypeScheduled?.Invoke(this, asset);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // Awaited so the animation finishes before the popup closes.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
