/*
 * Contract for the Gold Pack wizard: Start runs it, Completed signals its end.
 */
using System;

namespace Monetization.Wizards.GoldPackWithStripe
{
    public interface IGoldPackSellingWizard
    {
        event Action Completed;

        void Start();
    }
}
