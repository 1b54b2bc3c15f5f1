/*
 * Saves the next fiscal invoice number on the device, on the session user when that user already
 * has a sequence and on the fiscal invoice parameters otherwise.
 */
using _belleno.Model.Administration;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Xamarin.Forms;

namespace _belleno.Service
{
    public class ServiceParametersFiscalInvoiceFlexDocs : ContentPage
    {
        public void UpdateSequencce(int nextNumber)
        {
            // Zero and negative numbers are ignored, so nothing is written.
            if (nextNumber > 0)
            {
                var applicationUser = new Repository.Repository<Model.Authentication.ApplicationUser>();
                var repParametersFiscalInvoiceFlexDocs = new Repository.Repository<ParametersFiscalInvoiceFlexDocs>();
                // Whether the session user already has a value decides the target; in the else
                // branch only the stored parameters change and the session is left as it is.
                if (Common.Session.ApplicationUser.FiscalInvoiceSequence.HasValue)
                {
                    Common.Session.ApplicationUser.FiscalInvoiceSequence = nextNumber;
                    applicationUser.UpdateGeneric("ApplicationUser", "FiscalInvoiceSequence", nextNumber.ToString());
                }
                else
                    repParametersFiscalInvoiceFlexDocs.UpdateGeneric("ParametersFiscalInvoiceFlexDocs", "FiscalInvoiceSequence", nextNumber.ToString());
            }
        }
    }
}
