/*
 * Makes Mega Pack text providers for the purchase forms and for the feature list. Both are private
 * classes whose properties read the Monetization resources on each access and keep no copy. The
 * PayPal and card button labels are the shared resources that the Super Speed provider also uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Monetization.Services.TextProviders.PackFeatures;
using Monetization.Services.TextProviders.PackForms;

namespace Monetization.Services.TextProviders
{
    public class MegaPackTextProvidersFactory
    {
        public IPackFormsTextProvider CreatePackFormsTextProvider()
        {
            return new MegaPackFormsTextProvider();
        }

        [Obsolete("Used only by the current Mega Pack offer form.")]
        public IPackFeaturesTextProvider CreatePackFeaturesTextProvider()
        {
            return new MegaPackFeaturesTextProvider();
        }

        private class MegaPackFormsTextProvider : IPackFormsTextProvider
        {
            public string PurchaseHeader => Resources.Monetization.MegaPackPurchaseHeader;
            public string PurchaseBodyTopText => Resources.Monetization.MegaPackPurchaseBodyTopText;
            public string PurchaseBodyDescriptionText => Resources.Monetization.MegaPackPurchaseBodyDescriptionText;
            public string PurchaseBodyAdditionalDescriptionText => Resources.Monetization.MegaPackPurchaseBodyAdditionalDescriptionText;
            public string PayPalButtonText => Resources.Monetization.PayPalButtonText;
            public string PayWithCardButtonText => Resources.Monetization.PayWithCardButtonText;
        }

        private class MegaPackFeaturesTextProvider : IPackFeaturesTextProvider
        {
            public string ExtraFeaturesTitle => Resources.Monetization.MegaPackExtraFeaturesTitle;
            /// <summary>
            /// Each read splits the resource on '\n' into a new list, and an empty resource gives a
            /// list with one empty item.
            /// </summary>
            public List<string> PackFeatures => Resources.Monetization.MegaPackFeatures.Split('\n').ToList();
        }
    }
}
