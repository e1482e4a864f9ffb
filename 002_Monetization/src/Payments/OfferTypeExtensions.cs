/*
 * Classifies offer types and turns them into snake_case text for analytics.
 */
namespace Monetization.Payments
{
    public static class OfferTypeExtensions
    {
        /// <summary>
        /// Only the four subscription types return true; Year, Unlimited and every other term
        /// return false.
        /// </summary>
        public static bool IsSubscription(this OfferType offerType)
        {
            switch (offerType)
            {
                case OfferType.WeeklySubscription:
                case OfferType.MonthlySubscription:
                case OfferType.SixMonthSubscription:
                case OfferType.AnnualSubscription:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The offer type as analytics reports it, for example "one_week" for OneWeek.
        /// </summary>
        public static string ToAnalyticsString(this OfferType offerType)
        {
            // Each capital after the first letter gets an underscore before it, and all letters
            // are lowered: SpeedUpByMonth gives speed_up_by_month.
            var name = offerType.ToString();
            var builder = new System.Text.StringBuilder();
            for (var i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]))
                {
                    builder.Append('_');
                }
                builder.Append(char.ToLowerInvariant(name[i]));
            }
            return builder.ToString();
        }
    }
}
