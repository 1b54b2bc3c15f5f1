/*
 * Describes a service invoice and how its state appears in the UI, alongside two small helper
 * types. Setting NFSeStatus raises change notifications for the status-derived flags, opacities,
 * loading flag and send label, so bindings on those computed properties refresh whenever the
 * status changes. FiscalInvoiceReferencedView carries a key access with its row and invoice ids.
 * TaxRegime supplies a fixed list of three regimes.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using Xamarin.Forms;

namespace _belleno.Model.Fiscal
{    
    public class NFSe : BaseModel
    {
        /// <summary>
        /// Each new instance starts with its own Guid unless one is assigned.
        /// </summary>
        public Guid NFSeId { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public string Serie { get; set; }
        public Guid SaleId { get; set; }
        public string Client { get; set; }
        public string ClientFantasy { get; set; }
        public string CityName { get; set; }
        public string Document { get; set; }
        public string KeyAccess { get; set; }
        public string KeyAccessLink { get; set; }

        ENFSeStatus _NFSeStatus;
        public ENFSeStatus NFSeStatus
        {
            // The computed members below have no setters of their own, so these notifications are
            // what make bindings re-read them after a status change.
            get => _NFSeStatus; set { SetProperty(ref _NFSeStatus, value); OnPropertyChanged("NFSeStatus");                 
                    OnPropertyChanged("PermittedOptions");
                    OnPropertyChanged("PermittedOptionsOpacity");
                    OnPropertyChanged("PermittedOptionsSend");
                    OnPropertyChanged("PermittedOptionsSendOpacity");
                    OnPropertyChanged("IsVisibleLoading");                
                    OnPropertyChanged("TextSend");   
            }

        }
        public string NFSeStatusDescription { get; set; }
        public decimal Value { get; set; }
        public string ValueDetail { get => Value.FormatBRLNoSign(); }
        public string CreatedAtDetail { get => CreatedAt.FormatDatePtBR(); }
        public bool Resend { set; get; }
        public string MessageResult { get; set; }
        /// <summary>
        /// Any status other than Authorized uses the alert colour.
        /// </summary>
        public Color ColorNFSeStatusDetails { get => NFSeStatus != ENFSeStatus.Authorized ? ColorsApp.BellAlert : ColorsApp.PrimaryColorApp; }
        public bool PermittedOptions
        {
            // Options are enabled only for an authorized service invoice.
            get => NFSeStatus == ENFSeStatus.Authorized;
        }
        public float PermittedOptionsOpacity
        {
            get
            {
                if (!PermittedOptions) {
                    return 0.5f;
                }
                return 1.0f;
            }
        }
        public bool PermittedOptionsSend
        {
            // Sending is allowed unless the invoice is authorized or the status is NotCanceled.
            get => NFSeStatus != ENFSeStatus.Authorized && NFSeStatus != ENFSeStatus.NotCanceled;
        }
        public float PermittedOptionsSendOpacity
        {
            get
            {
                if (!PermittedOptionsSend)
                {
                    return 0.5f;
                }
                return 1.0f;
            }
        }
        /// <summary>
        /// Shows "Enviar" only before the first generation; any other status shows "Reenviar".
        /// </summary>
        public string TextSend { get => NFSeStatus != ENFSeStatus.NotRenerated ? "Reenviar" : "Enviar"; }
    }

    public class FiscalInvoiceReferencedView
    {
        public Guid FiscalInvoiceReferencedId { get; set; }
        public string KeyAccess { get; set; }
        public Guid FiscalInvoiceId { get; set; }
    }

    public class TaxRegime
    {
        public int Code { get; set; }
        public string Name { get; set; }
        public List<TaxRegime> List
        {
            // Builds a new three-item list on every read (codes 1, 2 and 3), so changes to a
            // returned list are not kept.
            get => new List<TaxRegime>()
            {
                new TaxRegime()
                {
                    Name = "Simples Nacional",
                    Code = 1
                },
                new TaxRegime()
                {
                    Name = "Lucro Presumido",
                    Code = 2
                },
                new TaxRegime()
                {
                    Name = "Lucro Real",
                    Code = 3
                }
            };
        }
    }
}
