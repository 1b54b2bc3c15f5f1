/*
 * Holds one fiscal invoice row for the local SQLite table, plus values that exist only for
 * display. Every member marked SQLite.Ignore is left out of the table and is either computed from
 * stored fields or set from outside. Paired properties such as ValueFreight and ValueFreightEntry
 * share one backing field, and each raises a change notification for the other name so bindings on
 * either refresh. The status members turn FiscalInvoiceStatus into enable flags, opacities and
 * text, and each flag is kept in step with its opacity. FiscalInvoiceReferenced rows link back to
 * an invoice and a sale through their ids.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Commercial;
using _belleno.Model.Global;
using FFImageLoading;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace _belleno.Model.Fiscal
{
    /// <summary>
    /// Persisted invoice row; the primary key is not generated here, so the caller must assign
    /// FiscalInvoiceId before inserting.
    /// </summary>
    [SQLite.Table("FiscalInvoice")]
    public class FiscalInvoice : BaseModel
    {
        [SQLite.PrimaryKey]
        public Guid FiscalInvoiceId { get; set; }
        public int Number { get; set; }
        public string Serie { get; set; }
        public string KeyAccess { get; set; }
        public string CDV { get; set; }
        public string CNF { get; set; }
        public string Observation { get; set; }
        public DateTime? DateContingency { get; set; }
        public string JustifiedContingency { get; set; }
        public EFiscalInvoiceTypeDocumentFiscal TypeDocumentFiscal { get; set; }
        public EFiscalInvoiceTypeOperation TypeOperation { get; set; }
        public EFiscalInvoiceTipoEmissao IssueForm { get; set; }
        public EFiscalInvoiceTipoImpressaDanfe FormatPrinterDANFE { get; set; }
        public EFiscalInvoiceLocalDestinyOperation LocalDestinyOperation { get; set; }
        public EFiscalInvoiceStatus FiscalInvoiceStatus { get; set; }

        private decimal? _ValueFreight;
        public decimal? ValueFreight
        {
            // Reads the same field as ValueFreightEntry, so both names always return one value.
            get => _ValueFreight;
            set
            {
                SetProperty(ref _ValueFreight, value);
                // ValueFreightEntry reads _ValueFreight, so this assignment writes the field's
                // current value back to itself.
                _ValueFreight = ValueFreightEntry;
                // Notifies bindings on the other name, because its getter now returns the new
                // value too.
                OnPropertyChanged("ValueFreightEntry");
            }
        }
        public decimal? ValueFreightEntry
        {
            get => _ValueFreight;
            // Input-side name for the freight value; writing here updates ValueFreight as well.
            set
            {
                SetProperty(ref _ValueFreight, value);
                OnPropertyChanged("ValueFreight");
            }
        }

        private decimal? _QuantityVolume;
        public decimal? QuantityVolume
        {
            // Shares _QuantityVolume with QuantityVolumeEntry.
            get => _QuantityVolume;
            set
            {
                SetProperty(ref _QuantityVolume, value);
                _QuantityVolume = QuantityVolumeEntry;
            }
        }

        public decimal? QuantityVolumeEntry
        {
            get => _QuantityVolume;
            set
            {
                // Writing here also raises the QuantityVolume notification, so bindings on either
                // name see the change.
                SetProperty(ref _QuantityVolume, value);
                OnPropertyChanged("QuantityVolume");
            }
        }

        public string KindVolume { get; set; }
        public Guid? ShippingTransportId { get; set; }
        [SQLite.Ignore]
        public Client ShippingTransport { get; set; }
        public ETypeFreight? TypeFreight { get; set; }
        public Guid SaleId { get; set; }

        private string _MessageResult;
        public string MessageResult
        {
            get => _MessageResult;
            set
            {
                SetProperty(ref _MessageResult, value);
                OnPropertyChanged("MessageResult");
            }
        }
        public string ProtocolNumber { get; set; }
        public DateTime? DateProtocol { get; set; }
        public string Url { get; set; }

        [SQLite.Ignore]
        public Accountant Accountant { get; set; }

        [SQLite.Ignore]
        public string KeyAccessDetail
        {
            get
            {
                // Stays empty when no key is stored, so the UI shows nothing.
                string keyAccess = "";

                if (!String.IsNullOrEmpty(this.KeyAccess))
                {
                    // Strips spaces and writes the result back to KeyAccess, so reading this
                    // property also changes the stored key.
                    KeyAccess = KeyAccess.Replace(" ", "");

                    // Splits the first 44 characters into eleven groups of four, each followed by
                    // a space. A 44-character key gives 55 characters with a trailing space.
                    // Characters past the 44th are dropped, and a key shorter than 44 characters
                    // after stripping makes Substring throw.
                    for (int i = 0; i < 44; i += 4)
                    {
                        keyAccess += $"{KeyAccess.Substring(i, 4)} ";
                    }
                }

                return keyAccess;
            }
        }

        [SQLite.Ignore]
        public string LocalDestinyOperationDetail { 
            get => this.LocalDestinyOperation.GetEnumDescription(); 
        }

        [SQLite.Ignore]
        public string NumberDetail
        {
            get
            {
                // Zero and negative numbers show as empty text; for example, 123 shows as "Nº
                // 123".
                if (Number <= 0)
                {
                    return "";
                } else
                {
                    return $"Nº {Number}";
                }
            }
        }



        [SQLite.Ignore]
        public string FormatPrinterDANFEDetail { get => FormatPrinterDANFE.GetEnumDescription(); }

        [SQLite.Ignore]
        public string TypeOperationDetail { get => TypeOperation.GetEnumDescription(); }

        [SQLite.Ignore]
        public string TypeDocumentFiscalDetail { get => TypeDocumentFiscal.GetEnumDescription(); }

        [SQLite.Ignore]
        public string FormaDeEnvioDetail { get => IssueForm.GetEnumDescription(); }

        [SQLite.Ignore]
        public string DataEmissaoDetail { get => CreatedAt.FormataDataComDataHoraFiscalInvoice(); }




        private string _Client;

        [SQLite.Ignore]
        public string Client
        {
            get { return _Client; }
            set
            {
                SetProperty(ref _Client, value);
                OnPropertyChanged("Client");
            }
        }

        private string _TypeSale;

        [SQLite.Ignore]
        public string TypeSale
        {
            get { return _TypeSale; }
            set
            {
                SetProperty(ref _TypeSale, value);
                OnPropertyChanged("TypeSale");               
            }
        }


        [SQLite.Ignore]
        public decimal ValueFinalSale { get; set; }
        [SQLite.Ignore]
        public string ValueFinalSaleDetail { get => ValueFinalSale.FormatBRLSign(); set
            {
                OnPropertyChanged("ValueFinalSaleDetail");
            }
        }


        [SQLite.Ignore]
        public decimal ValueFinalSaleWithDiscount { get; set; }
        [SQLite.Ignore]
        public string ValueFinalSaleWithDiscountDetail
        {
            get => ValueFinalSaleWithDiscount.FormatBRLSign(); set
            {
                OnPropertyChanged("ValueFinalSaleWithDiscountDetail");
            }
        }

        [SQLite.Ignore]
        public string ValueFinalSaleListDetail { get => ValueFinalSale.FormatBRLNoSign(); }


        public DateTime CreatedAtSale { get; set; }
        [SQLite.Ignore]
        public string CreatedAtSaleDetail { get => CreatedAtSale.FormatDatePtBR(false, false); }

        


        private string _FiscalInvoiceStatusDetail;
        [SQLite.Ignore]
        public string FiscalInvoiceStatusDetail
        {
            // The getter never reads _FiscalInvoiceStatusDetail. It derives the text from
            // FiscalInvoiceStatus and MessageResult every time.
            get
            {
                if (FiscalInvoiceStatus == EFiscalInvoiceStatus.NotRenerated)
                {
                    return EFiscalInvoiceStatus.NotRenerated.GetEnumDescription();
                }

                // Authorized and homologated-cancellation statuses show their enum description.
                // Every other status shows the message returned with the result.
                if (FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado)
                {
                    return FiscalInvoiceStatus.GetEnumDescription();
                }
                else
                {
                    return this.MessageResult;
                }
            }
            set
            {
                // The value stored here is not used by the getter, so assigning any value only
                // raises the change notification.
                SetProperty(ref _FiscalInvoiceStatusDetail, value);
                OnPropertyChanged("FiscalInvoiceStatusDetail");
            }
        }


        [SQLite.Ignore]
        public bool HasError
        {
            // True for every status except AutorizadoUsoFiscalInvoice, including NotRenerated.
            get => FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice ? false : true;
        }

        [SQLite.Ignore]
        public bool PermittedSend
        {
            // Same rule as HasError: sending is allowed until the invoice is authorized.
            get => FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice ? false : true;
        }

        [SQLite.Ignore]
        public bool PermittedOptions
        {
            get
            {
                // The NotRenerated test cannot change the result, because true needs one of the
                // two named statuses anyway.
                if (FiscalInvoiceStatus != EFiscalInvoiceStatus.NotRenerated && (FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeNFeNaoHomologado))
                {
                    return true;
                }

                return false;
            }
        }


        [SQLite.Ignore]
        public float OpacityOptions
        {
            get
            {
                // Mirrors PermittedOptions: full opacity when it is true, half opacity otherwise.
                if (FiscalInvoiceStatus != EFiscalInvoiceStatus.NotRenerated && (FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeNFeNaoHomologado))
                {
                    return 1.0f;
                }
                
                return 0.5f;
            }
        }

        [SQLite.Ignore]
        public bool PermittedOptionsResend
        {
            get
            {
                // An invoice that has not been generated yet can always be resent.
                if (FiscalInvoiceStatus == EFiscalInvoiceStatus.NotRenerated)
                {
                    return true;
                }

                // Resending is blocked for authorized invoices and for both cancellation outcomes;
                // any other status, such as a rejection, allows it.
                if (FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeNFeNaoHomologado)
                {
                    return false;                    
                }

                return true;
            }
        }

        [SQLite.Ignore]
        public float OpacityOptionsResend
        {
            get
            {
                // Returns 0.5 for the same three statuses that make PermittedOptionsResend false,
                // so the fade always matches the disabled state.
                if (FiscalInvoiceStatus != EFiscalInvoiceStatus.NotRenerated && (FiscalInvoiceStatus == EFiscalInvoiceStatus.AutorizadoUsoFiscalInvoice || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeFiscalInvoiceHomologado || FiscalInvoiceStatus == EFiscalInvoiceStatus.CancelamentoDeNFeNaoHomologado))
                {
                    return 0.5f;
                }

                return 1.0f;
            }
        }


        [SQLite.Ignore]
        public List<FiscalInvoiceReferenced> FiscalInvoiceReferenced { get; set; }
        [SQLite.Ignore]
        public string TextSend { get; set; }
        [SQLite.Ignore]
        public decimal ValueST { get; set; }
        [SQLite.Ignore]
        public decimal ValueBaseST { get; set; }
        [SQLite.Ignore]
        public decimal ValueICMS { get; set; }
        [SQLite.Ignore]
        public decimal ValueBaseICMS { get; set; }
    }

    /// <summary>
    /// Links another invoice key to this invoice and sale. Each new instance gets a fresh Guid as
    /// its key unless one is assigned.
    /// </summary>
    [SQLite.Table("FiscalInvoiceReferenced")]
    public class FiscalInvoiceReferenced : BaseModel
    {
        [SQLite.PrimaryKey]
        public Guid FiscalInvoiceReferencedId { get; set; } = Guid.NewGuid();
        public string KeyAccess { get; set; }
        public Guid FiscalInvoiceId { get; set; }
        public Guid SaleId { get; set; }
    }
}
