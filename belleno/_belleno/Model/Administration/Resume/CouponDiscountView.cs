/*
 * Carries a coupon discount and plan values for display, with no calculation.
 * NewValueWithCouponDiscount is stored as given and not derived from ValuePlan and Discount.
 */
using System;

namespace _belleno.Model.Administration.Resume
{
    public class CouponDiscountView
    {
        public Guid CouponDiscountId { get; set; }
        public string Code { get; set; }
        public bool IsPercentDiscount { get; set; }
        public decimal Discount { get; set; }
        public string DiscountDetailPlan { get; set; }
        public string DiscountDetail { get; set; }
        public decimal ValuePlan { get; set; }
        public decimal NewValueWithCouponDiscount { get; set; }
    }
}
