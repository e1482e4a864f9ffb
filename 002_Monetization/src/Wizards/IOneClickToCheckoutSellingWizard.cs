/*
 * Contract that OneClickToCheckoutSellingWizard fulfils: call Start, then Completed is raised.
 */
using System;

namespace Monetization.Wizards
{
    public interface IOneClickToCheckoutSellingWizard
    {
        event Action Completed;

        void Start();
    }
}
