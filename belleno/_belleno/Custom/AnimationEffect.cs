/*
 * Gives tap feedback by briefly scaling a view and then back to normal size. AnimateAsync
 * dispatches on the view's runtime type to a matching private overload and then waits a fixed
 * time. The overloads are async void, so the caller cannot await them directly. Instead, the wait
 * covers the two 50 ms steps of the bounce. Views of any other type are left alone, and the call
 * returns at once.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace _belleno.Custom
{
    public class AnimationEffect
    {
        /// <summary>
        /// Tests run in order and the first match wins. Types not listed fall through every branch
        /// and are not animated.
        /// </summary>
        public async Task AnimateAsync(Object obj)
        {
            if (obj is StackLayout)
            {
                Animate(obj as StackLayout);
                // 100 ms matches the two 50 ms scale steps, so awaiting callers resume about when
                // the bounce ends.
                await Task.Delay(100);
            }
            else if (obj is Image)
            {
                Animate(obj as Image);
                await Task.Delay(100);
            }
            else if (obj is Button)
            {
                Animate(obj as Button);
                await Task.Delay(100);
            }
            else if (obj is ImageButton)
            {
                Animate(obj as ImageButton);
                await Task.Delay(100);
            }
            else if (obj is Label)
            {
                Animate(obj as Label);
                await Task.Delay(100);
            }
            else if (obj is Frame)
            {
                Animate(obj as Frame);
                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Frames shrink to 90% and back, like every other overload except the one for Label.
        /// </summary>
        private async void Animate(Frame obj)
        {
            await obj.ScaleTo(0.9, 50);
            await obj.ScaleTo(1, 50);
        }
        private async void Animate(Label obj)
        {
            // Labels grow to 120% rather than shrink, then return to full size.
            await obj.ScaleTo(1.2, 50);
            await obj.ScaleTo(1, 50);
        }

        private async void Animate(Image obj)
        {
            await obj.ScaleTo(0.9, 50);
            await obj.ScaleTo(1, 50);
        }
        private async void Animate(ImageButton obj)
        {
            await obj.ScaleTo(0.9, 50);
            await obj.ScaleTo(1, 50);
        }
        private async void Animate(Button obj)
        {
            await obj.ScaleTo(0.9, 50);
            await obj.ScaleTo(1, 50);
        }
        private async void Animate(StackLayout obj)
        {
            await obj.ScaleTo(0.9, 50);
            await obj.ScaleTo(1, 50);
        }
    }
}
