/*
 * Kinds of offer by term or billing. The four ending in Subscription are the ones IsSubscription
 * reports as subscriptions.
 */
namespace Monetization.Payments
{
    public enum OfferType
    {
        Year,
        OneWeek,
        OneYear,
        Unlimited,
        LifeTime,
        Discount,
        SpeedUpByWeek,
        SpeedUpByMonth,
        UnlimitedForWeek,
        UnlimitedForMonth,
        UnlimitedPerMonth,
        UnlimitedPerYear,
        WeeklySubscription,
        MonthlySubscription,
        SixMonthSubscription,
        AnnualSubscription
    }
}
