/*
 * Defines the persisted product record used by the commercial screens, mapped to the SQLite
 * "Product" table, plus the bound fields that price a sale line. Most numeric values come in pairs
 * that share one backing field: the plain property is read and written without notifications,
 * while its "Entry" twin assigns through SetProperty and raises extra OnPropertyChanged calls so
 * dependent display texts refresh. Sale pricing runs from QuantityEntry, PriceEntry and the
 * discount fields into PriceSoldWithDiscount, and from there into ValueFinalProductSelected and
 * ItemSaleDetail. Photo slots hold either an https address, a theme placeholder name or a local
 * path, and their getters record which case applied in the HasNewOrEditPhoto flags.
 */
using System;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Fiscal;
using SQLite;

namespace _belleno.Model.Commercial
{
    [Table("Product")]
    public class Product : Global.BaseModel
    {
        /// <summary>
        /// Each new instance gets a fresh key and starts active. It also reassigns the static
        /// PhotoDefault from the current dashboard theme, so the value is shared by every instance,
        /// and HasPhoto/SizePhoto on existing objects then compare against the latest theme's
        /// placeholder.
        /// </summary>
        public Product()
        {
            ProductId = Guid.NewGuid();
            Active = true;
            // theme
            PhotoDefault = Session.ThemeDashboard.IsDark ? "collection_camera_dark" : "collection_camera_light";
            // Field initializers run before this body and read PhotoDefault as it was before this
            // constructor ran, so the three main photo slots are set again here to the
            // theme-correct placeholder.
            Photo1 = PhotoDefault;
            Photo2 = PhotoDefault;
            Photo3 = PhotoDefault;
        }

        #region PROPRIEDADES
        /// <summary>
        /// SQLite-net uses this Guid as the table's primary key; it is generated client side in the
        /// constructor, not by the database.
        /// </summary>
        [PrimaryKey]
        public Guid ProductId { get; set; }
        public DateTime? DateInactive { get; set; }
        public DateTime? DataSynchronize { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Price and PriceEntry share this field, so a change through either is seen by both; only
        /// PriceEntry notifies the views.
        /// </summary>
        private decimal _Price;
        public decimal Price
        {
            get => _Price;
            set {                
                _Price = value;
            }
        }

        public decimal PriceEntry
        {
            get => _Price;
            set
            {
                // Changing the unit price changes the final line value and the discount display,
                // so both are refreshed after the field is set.
                SetProperty(ref _Price, value);
                OnPropertyChanged(nameof(ValueFinalProductSelected));
                OnPropertyChanged("Discount");
            }
        }


        private decimal _PriceAdded;
        public decimal PriceAdded {
            get => _PriceAdded;
            set {
                _PriceAdded = value;
            }
        }
        public string CodeBenefit { get; set; }

        private decimal _PriceMin;
        public decimal PriceMin
        {
            get => _PriceMin;
            set {
                _PriceMin = value;
            }
        }
        /// <summary>
        /// Min, max and purchase prices follow the same pair pattern: the plain setter is silent,
        /// while the Entry setter goes through SetProperty with no further dependent notifications.
        /// </summary>
        public decimal PriceMinEntry
        {
            get => _PriceMin;
            set
            {
                SetProperty(ref _PriceMin, value);
            }
        }     

        private decimal _PriceMax;
        public decimal PriceMax
        {
            get => _PriceMax;
            set {
                _PriceMax = value;
            }
        }       
        public decimal PriceMaxEntry
        {
            get => _PriceMax;
            set
            {
                SetProperty(ref _PriceMax, value);
            }
        }    

        private decimal _PurchasePrice;
        public decimal PurchasePrice
        {
            get => _PurchasePrice;
            set {
                _PurchasePrice = value;
            }
        }       
        public decimal PurchasePriceEntry
        {
            get => _PurchasePrice;
            set
            {
                SetProperty(ref _PurchasePrice, value);
            }
        }     


        /// <summary>
        /// Stored as a number with no range check here; anything that reads it applies its own
        /// meaning to the value.
        /// </summary>
        private decimal _PercentPaymentCommission;
        public decimal PercentPaymentCommission
        {
            get => _PercentPaymentCommission;
            set
            {
                _PercentPaymentCommission = value;
            }
        }

        public decimal PercentPaymentCommissionEntry
        {
            get => _PercentPaymentCommission;
            set
            {
                SetProperty(ref _PercentPaymentCommission, value);
            }
        }

        /// <summary>
        /// These origin values are plain auto-properties with no link to the live Quantity,
        /// QuantityStock or Price fields; they change only when assigned directly.
        /// </summary>
        public decimal QuantityOrigin { get; set; }
        public decimal QuantityStockOrigin { get; set; }
        public decimal PriceOrigin { get; set; }

        private decimal _Quantity;
        public decimal Quantity
        {
            get => _Quantity;
            set {
                _Quantity = value;
            }
        }

        /// <summary>
        /// Quantity drives every sale total, so changing it refreshes the price, the discount
        /// fields, the sale detail text and the final value all together.
        /// </summary>
        public decimal QuantityEntry
        {
            get => _Quantity;

            set
            {
                SetProperty(ref _Quantity, value);
                OnPropertyChanged(nameof(PriceEntry));
                OnPropertyChanged(nameof(PercentDiscountEntry));
                OnPropertyChanged(nameof(IsPercentDiscount));
                OnPropertyChanged(nameof(QuantityEntry));
                OnPropertyChanged(nameof(ItemSaleDetail));
                OnPropertyChanged(nameof(ValueFinalProductSelected));
                OnPropertyChanged("Discount");
            }
        }

        private decimal _QuantityStock;
        public decimal QuantityStock
        {
            get => _QuantityStock;
            set {                
                _QuantityStock = value;
            }
        }

        /// <summary>
        /// The setter raises a second notification for this same property after SetProperty; views
        /// bound to QuantityStock itself are not notified.
        /// </summary>
        public decimal QuantityStockEntry
        {
            get => _QuantityStock;
            set
            {
                SetProperty(ref _QuantityStock, value);
                OnPropertyChanged(nameof(QuantityStockEntry));
            }
        }

        private decimal _PercentDiscount;                
        public decimal PercentDiscount
        {
            get => _PercentDiscount;
            set
            {
                _PercentDiscount = value;
            }
        }
        //somente para o campo de entrada, pois para resolver o problema de ao apertar o icone lixeiro do campo desconto em produto atualizar o valor de tela.
        public decimal PercentDiscountEntry
        {
            // Both branches yield the same field, so this reads exactly what PercentDiscount
            // holds.
            get => _PercentDiscount == 0 ? PercentDiscount : _PercentDiscount;
            set
            {
                // PercentDiscount and this Entry property write the same field; going through this
                // setter is what makes the final value and the discount display recompute on
                // screen.
                SetProperty(ref _PercentDiscount, value);
                OnPropertyChanged(nameof(ValueFinalProductSelected));
                OnPropertyChanged("Discount");
            }
        }

        private decimal _QuantityAddProduct;
        /// <summary>
        /// SQLite-net's Ignore keeps this and every other [Ignore] member out of the table mapping,
        /// so their values live only in memory.
        /// </summary>
        [Ignore]
        public decimal QuantityAddProduct
        {
            get => _QuantityAddProduct;
            set
            {
                SetProperty(ref _QuantityAddProduct, value);
                OnPropertyChanged(nameof(QuantityAddProduct));
                OnPropertyChanged(nameof(ItemSaleDetail));
            }
        }

        private string _ItemSaleDetail;
        [Ignore]
        public string ItemSaleDetail
        {
            // The getter always rebuilds the text from Price, Quantity, the formatted discount and
            // PriceSoldWithDiscount; the value passed to the setter is stored in the field but
            // never read back here.
            get => $"Vl venda: {Price.FormatBRLNoSign()} x Qtde: {Quantity} - Desc. {PercentDiscountFormatted} = {PriceSoldWithDiscount.FormatBRLNoSign()}";
            set
            {
                SetProperty(ref _ItemSaleDetail, value);
            }
        }

        [Ignore]
        public string PercentDiscountFormatted
        {
            // IsPercentDiscount picks the format: a discount of 10 shows as a percentage when the
            // flag is set and as a currency amount when it is not.
            get => IsPercentDiscount ? PercentDiscount.FormatPercentagemNoSign() : PercentDiscount.FormatBRLSign();
        }


        public string Observation { get; set; }

        private decimal _Weight;
        public decimal Weight {
            get => _Weight;
            set {                
                _Weight = value;
            }
        }
    
        public decimal WeightEntry
        {
            get => _Weight;
            set
            {
                SetProperty(ref _Weight, value);
            }
        }

        public Guid? TributeNCMId { get; set; }
        /// <summary>
        /// NCM, TypeUnit, Brand and Category each return the placeholder "selecione" when their
        /// field is null or empty, so bound pickers show a prompt instead of a blank.
        /// </summary>
        private string _ncm;
        public string NCM
        {
            get => string.IsNullOrEmpty(_ncm) ? "selecione" : _ncm;
            set => _ncm = value;
        }
        /// <summary>
        /// The check compares against the placeholder, so an unset NCM and one literally stored as
        /// "selecione" both show "NCM: - ".
        /// </summary>
        public string NCMDetail { get => NCM != "selecione" ? "NCM: " + this.NCM : "NCM: - "; }
        public Guid TypeUnitId { get; set; }
        private string _TypeUnit;
        public string TypeUnit
        {
            get => string.IsNullOrEmpty(_TypeUnit) ? "selecione" : _TypeUnit;
            set => _TypeUnit = value;
        }

        private bool _IsFractioned;
        public bool IsFractioned
        {
            get => _IsFractioned;
            set {
                SetProperty(ref _IsFractioned, value);
                OnPropertyChanged(nameof(IsFractioned));
            }
        } 


        private string _photoThumbnail1 = "";
        public string PhotoThumbnail1
        {
            // Remote https addresses and local paths pass through unchanged, while either theme
            // placeholder name is swapped for the current PhotoDefault; this lets a placeholder
            // saved under one theme show correctly under the other.
            get => _photoThumbnail1.Contains("https:") ? _photoThumbnail1 : (_photoThumbnail1 == "collection_camera_dark" || _photoThumbnail1 == "collection_camera_light") ? PhotoDefault : _photoThumbnail1;
            set
            {
                SetProperty(ref _photoThumbnail1, value);
                OnPropertyChanged(nameof(PhotoThumbnail1Opacity));
                OnPropertyChanged(nameof(PhotoThumbnail1));
            }
        }
        /// <summary>
        /// These two slots take PhotoDefault as it stood when the field initializer ran, and the
        /// constructor does not reassign them.
        /// </summary>
        public string PhotoThumbnail2 { get; set; } = PhotoDefault;
        public string PhotoThumbnail3 { get; set; } = PhotoDefault;

        // PARA IDENTIFICAR EDICAO E INSERCAO 
        public bool HasNewOrEditPhoto1 { get; set; }
        // MOSTRAR BOTAO DELETE
        public bool DeletePhoto1 { get; set; }
        public bool DeletePhoto2 { get; set; }
        public bool DeletePhoto3 { get; set; }

        public static string PhotoDefault;

        /// <summary>
        /// A slot counts as holding a photo whenever its resolved value differs from the current
        /// placeholder, so a local path and an https address both count.
        /// </summary>
        public bool HasPhoto1 => Photo1 != PhotoDefault;

        public int SizePhoto1 => Photo1 == PhotoDefault ? 40 : 80;

        /// <summary>
        /// An empty first slot shows its thumbnail at half opacity; a real photo shows at full
        /// opacity.
        /// </summary>
        public double PhotoThumbnail1Opacity => HasPhoto1 ? 1 : 0.5F;

        private string _photo1 = PhotoDefault;
        public string Photo1
        {
            // Reading this property also sets HasNewOrEditPhoto1: false for an https address or a
            // placeholder, true for anything else, treated as a newly picked or edited local
            // image. The flag only reflects the most recent read, so read Photo1 before checking
            // it.
            get
            {
                if (_photo1.Contains("https:"))
                {
                    HasNewOrEditPhoto1 = false;
                    return _photo1;
                }
                else if (_photo1 == "collection_camera_dark" || _photo1 == "collection_camera_light")
                {
                    HasNewOrEditPhoto1 = false;
                    return PhotoDefault;
                }
                else
                {
                    HasNewOrEditPhoto1 = true;
                    return _photo1;
                }
            }
            set
            {
                SetProperty(ref _photo1, value);
                OnPropertyChanged(nameof(Photo1));
            }
        }

        // PARA IDENTIFICAR EDICAO E INSERCAO 
        public bool HasNewOrEditPhoto2 { get; set; }

        public bool HasPhoto2 => Photo2 != PhotoDefault;
        public int SizePhoto2 => Photo2 == PhotoDefault ? 40 : 80;

        private string _photo2 = PhotoDefault;
        /// <summary>
        /// Same resolution as Photo1, but it sets HasNewOrEditPhoto2 on each read.
        /// </summary>
        public string Photo2
        {
            get
            {
                if (_photo2.Contains("https:"))
                {
                    HasNewOrEditPhoto2 = false;
                    return _photo2;
                }
                else if (_photo2 == "collection_camera_dark" || _photo2 == "collection_camera_light")
                {
                    HasNewOrEditPhoto2 = false;
                    return PhotoDefault;
                }
                else
                {
                    HasNewOrEditPhoto2 = true;
                    return _photo2;
                }
            }
            set
            {
                SetProperty(ref _photo2, value);
                OnPropertyChanged(nameof(Photo2));
            }
        }

        // PARA IDENTIFICAR EDICAO E INSERCAO 
        public bool HasNewOrEditPhoto3 { get; set; }

        public bool HasPhoto3 => Photo3 != PhotoDefault;
        public int SizePhoto3 => Photo3 == PhotoDefault ? 40 : 80;

        private string _photo3 = PhotoDefault;
        /// <summary>
        /// Same resolution as Photo1, but it sets HasNewOrEditPhoto3 on each read.
        /// </summary>
        public string Photo3
        {
            get
            {
                if (_photo3.Contains("https:"))
                {
                    HasNewOrEditPhoto3 = false;
                    return _photo3;
                }
                else if (_photo3 == "collection_camera_dark" || _photo3 == "collection_camera_light")
                {
                    HasNewOrEditPhoto3 = false;
                    return PhotoDefault;
                }
                else
                {
                    HasNewOrEditPhoto3 = true;
                    return _photo3;
                }
            }
            set
            {
                SetProperty(ref _photo3, value);
                OnPropertyChanged(nameof(Photo3));
            }
        }

        /// <summary>
        /// Non-fractioned products show stock through ToInt so whole units appear without decimals;
        /// fractioned ones keep the decimal value.
        /// </summary>
        [Ignore]
        public decimal QuantityCheckIsFractioned => IsFractioned ? QuantityStock : QuantityStock.ToInt();

        private bool _IsPercentDiscount;
        public bool IsPercentDiscount
        {
            get => _IsPercentDiscount;
            set
            {
                SetProperty(ref _IsPercentDiscount, value);
                OnPropertyChanged(nameof(IsPercentDiscount));
            }
        }

        public string TypeUnitDescription { get; set; }
        public Guid BrandId { get; set; }
        private string _Brand;
        public string Brand
        {
            get => string.IsNullOrEmpty(_Brand) ? "selecione" : _Brand;
            set => _Brand = value;
        }

        [Ignore]
        public Brand BrandNew { get; set; }
        [Ignore]
        public Category CategoryNew { get; set; }
        [Ignore]
        public TributeNCM TributeNCMNew { get; set; }

        [Ignore]
        public string DetailStock => $"Saldo: {QuantityStock}";

        [Ignore]
        public string PriceDetail => Price.FormatBRLNoSign();
        public string PriceMinDetail => PriceMin.FormatBRLNoSign();
        public string PriceMaxDetail => PriceMax.FormatBRLNoSign();

        public int? CFOPInState { get; set; }
        public int? CFOPOutState { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Zero counts as negative stock here, so an item with exactly 0 in stock gets the inactive
        /// color and the first icon glyph.
        /// </summary>
        [Ignore]
        public bool StockNegative { get => QuantityStock <= 0; }
        [Ignore]
        public Xamarin.Forms.Color ColorStockNegative { get => QuantityStock <= 0 ? ColorsApp.Inactive : ColorsApp.PrimaryColorApp; }
        [Ignore]
        public string IconStockNegative { get => QuantityStock <= 0 ? "\uE313" : "\uE316"; }

        [Ignore]
        public string ValueFinalProductSelected
        {
            // When a discount applies, the result is the discounted total followed by the discount
            // amount, with a combining stroke character added after each character so the amount
            // displays struck through. With quantity 2, price 30 and a 10 percent discount, the
            // line total 60 drops by 6, so it shows 54 then a struck 6.
            get
            {
                if (PercentDiscountEntry > 0)
                {
                    decimal valueTotalDiscount = QuantityEntry * PriceEntry - PriceSoldWithDiscount;
                    string desconto = "";
                    string valorDesconto = valueTotalDiscount.FormatBRLNoSign();
                    for (int i = 0; i < valorDesconto.Length; i++)
                    {
                        var item = valorDesconto[i];
                        desconto += $"{item}̶";
                    }
                    return PriceSoldWithDiscount.FormatBRLNoSign() + " " + desconto + " ";
                }
                else
                {
                    return PriceSoldWithDiscount.FormatBRLNoSign() ?? "";
                }
            }
            // The assigned value is thrown away; assigning anything just forces the final value
            // and the discount display to refresh.
            set
            {
                OnPropertyChanged(nameof(ValueFinalProductSelected));
                OnPropertyChanged("Discount");
            }
        }

        [Ignore]
        public decimal PriceSoldWithDiscount
        {
            // The line total is QuantityEntry times PriceEntry. With quantity 2 at 30, the total
            // is 60: a percent discount of 10 removes 6 and gives 54, while a fixed discount of 10
            // removes 10 and gives 50. A zero or negative discount returns the full total. The
            // result is not clamped, so a fixed discount larger than the total gives a negative
            // value.
            get
            {
                decimal valuePriceProduct = QuantityEntry * PriceEntry;
                if (PercentDiscountEntry > 0)
                {
                    decimal div = IsPercentDiscount ? (valuePriceProduct * (PercentDiscount / 100)) : PercentDiscount;
                    decimal pricewithDiscount = valuePriceProduct - div;                    
                    return pricewithDiscount;
                }
                else
                {
                    return valuePriceProduct;
                }
            }
        }

        /// <summary>
        /// Holds a discount chosen for the selected product; it is separate from _PercentDiscount
        /// and does not feed PriceSoldWithDiscount.
        /// </summary>
        private decimal _PercentDiscountSelecionado;
        [Ignore]
        public decimal PercentDiscountProductelecionado
        {
            get => _PercentDiscountSelecionado;
            set => _PercentDiscountSelecionado = value;
        }
        [Ignore]
        public decimal PercentDiscountProductelecionadoEntry
        {
            get => _PercentDiscountSelecionado;
            set
            {
                SetProperty(ref _PercentDiscountSelecionado, value);
                OnPropertyChanged(nameof(ValueFinalProductSelected));
            }
        }

        private decimal _PriceSelecionado;
        public decimal PriceProductelecionado
        {
            get => _PriceSelecionado;
            set => _PriceSelecionado = value;
        }
        public decimal PriceProductelecionadoEntry
        {
            // A zero selected price falls back to the product's stored Price, so an untouched
            // selection shows the list price.
            get => _PriceSelecionado == 0 ? _Price : _PriceSelecionado;
            set
            {
                SetProperty(ref _PriceSelecionado, value);
                OnPropertyChanged(nameof(ValueFinalProductSelected));
            }
        }

        private bool _InSale;
        public bool InSale
        {
            get => _InSale;
            set
            {
                // Toggling InSale restyles the item's icon color, font weight and opacity in one
                // step.
                SetProperty(ref _InSale, value);
                OnPropertyChanged(nameof(InSale));
                OnPropertyChanged(nameof(ImageActiveInSale));
                OnPropertyChanged(nameof(FontActiveInSale));
                OnPropertyChanged(nameof(ImageActiveOpacity));
            }
        }


        [Ignore]
        public Xamarin.Forms.Color ImageActiveInSale => (Quantity < 0 || Price < 0) ? ColorsApp.Inactive : InSale ? ColorsApp.PrimaryColorApp : Xamarin.Forms.Color.Gray;

        /// <summary>
        /// Active comes from the base model; inactive products are drawn in red.
        /// </summary>
        [Ignore]
        public Xamarin.Forms.Color ImageActive => Active ? ColorsApp.PrimaryColorApp : Xamarin.Forms.Color.Red;

        [Ignore]
        public double ImageActiveOpacity => InSale ? 1 : 0.5;

        [Ignore]
        public string FontActiveInSale => InSale ? "Oxygen-Bold" : "Oxygen-Regular";

        public string CEST { get; set; }
        public string cEAN { get; set; }
        public string cEANTrib { get; set; }
        public Guid CategoryId { get; set; }
        public string Code { get; set; }        
        public ETypeProduct TypeProduct { get; set; }

        public string CodeService { get; set; }
        public string CodeTributedService { get; set; }

        /// <summary>
        /// The tax rate pairs (PIS, COFINS, INSS, IR, CSLL, ISS) repeat the price pattern: plain
        /// setters for loading, Entry setters that notify only their own binding.
        /// </summary>
        private decimal _AliquotPIS;
        public decimal AliquotPIS {
            get => _AliquotPIS;
            set {
                _AliquotPIS = value;
            }
        }
        public decimal AliquotPISEntry
        {
            get => _AliquotPIS;
            set
            {
                SetProperty(ref _AliquotPIS, value);
            }
        }

        private decimal _AliquotCOFINS;
        public decimal AliquotCOFINS {
            get => _AliquotCOFINS;
            set {
                _AliquotCOFINS = value;
            }
        }
        public decimal AliquotCOFINSEntry
        {
            get => _AliquotCOFINS;
            set
            {
                SetProperty(ref _AliquotCOFINS, value);
            }
        }

        private decimal _AliquotINSS;
        public decimal AliquotINSS {
            get => _AliquotINSS;
            set {
                _AliquotINSS = value;
            }
        }
        public decimal AliquotINSSEntry
        {
            get => _AliquotINSS;
            set
            {
                SetProperty(ref _AliquotINSS, value);
            }
        }

        private decimal _AliquotIR;
        public decimal AliquotIR {
            get => _AliquotIR;
            set {
                _AliquotIR = value;
            }
        }
        public decimal AliquotIREntry
        {
            get => _AliquotIR;
            set
            {
                SetProperty(ref _AliquotIR, value);
            }
        }

        private decimal _AliquotCSLL;
        public decimal AliquotCSLL {
            get => _AliquotCSLL;
            set {
                _AliquotCSLL = value;
            }
        }
        public decimal AliquotCSLLEntry
        {
            get => _AliquotCSLL;
            set
            {
                SetProperty(ref _AliquotCSLL, value);
            }
        }

        private decimal _AliquotISS;
        public decimal AliquotISS
        {
            get => _AliquotISS;
            set {
                _AliquotISS = value;
            }
        }
        public decimal AliquotISSEntry
        {
            get => _AliquotISS;
            set
            {
                SetProperty(ref _AliquotISS, value);
            }
        }

        public string Cnae { get; set; }
        
        [Ignore]
        public string TypeProductDescription => TypeProduct.GetEnumDescription();

        /// <summary>
        /// New products start with these CSOSN codes stored as text; loading from the table or
        /// later assignment can replace them.
        /// </summary>
        public string CSOSNNOTaxpayer { get; set;} = "102";

        public string CSOSNTaxpayer { get; set; } = "101";

        [Ignore]
        public string CodeDetail {
            get {
                // A null Code becomes an empty string, so bindings never receive null.
                if(!string.IsNullOrEmpty(Code))
                    return Code;
                return "";
            }
        }

        private string _Category;
        public string Category
        {
            get => string.IsNullOrEmpty(_Category) ? "selecione" : _Category;
            set => _Category = value;
        }
        public bool SyncStock { get; set; }
        /// <summary>
        /// RowNumber, ChangePermitted and the stock value and profit figures are [Ignore] members
        /// filled by callers; nothing here derives them from the price or stock fields.
        /// </summary>
        [Ignore]
        public int RowNumber { get; set; }
        [Ignore]
        public bool ChangePermitted { set; get; }

        [Ignore]
        public decimal ValueInStock { set; get; }
        /// <summary>
        /// The Detail strings only format the matching decimal, so they refresh when their view
        /// rebinds, not when the underlying value is set.
        /// </summary>
        [Ignore]
        public string ValueInStockDetail => ValueInStock.FormatBRLNoSign();

        [Ignore]
        public decimal ValueToSale { set; get; }
        [Ignore]
        public string ValueToSaleDetail => ValueToSale.FormatBRLNoSign();

        [Ignore]
        public decimal ProfitSales { set; get; }
        [Ignore]
        public string ProfitSalesDetail => ProfitSales.FormatBRLNoSign();
        #endregion
    }
}
