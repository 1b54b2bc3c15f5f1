using System;
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model;
using _belleno.Service;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Administration
{
    public partial class Printers : ViewBasePopUp
    {
    }
}
