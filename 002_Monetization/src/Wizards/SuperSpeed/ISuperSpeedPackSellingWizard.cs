/*
 * Contract for the Super Speed wizard: Start runs it, Completed signals its end.
 */
using System;

namespace Monetization.Wizards.SuperSpeed
{
    public interface ISuperSpeedPackSellingWizard
    {
        event Action Completed;

        void Start();
    }
}
