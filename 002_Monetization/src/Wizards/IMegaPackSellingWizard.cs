/*
 * Contract for the Mega Pack wizard: Start runs it, Completed signals its end.
 */
using System;

namespace Monetization.Wizards
{
    public interface IMegaPackSellingWizard
    {
        event Action Completed;

        void Start();
    }
}
