/*
 * Animates the tapped element, then pushes a SaleFlowKeyPIX page modally.
 */
using System;

namespace _belleno.View.Commercial
{
    public partial class SaleFlowResume : _belleno.Common.ViewBase
    {
        async void TapGestureRecognizerAlterKeyPIX_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Runs only after the animation task completes, since it is awaited.
            await Navigation.PushModalAsync(new SaleFlowKeyPIX());
        }
    }
}
