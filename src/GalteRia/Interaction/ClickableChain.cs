/*
 * Starts with only InitialActive enabled among the ClickableInteractive components on this
 * GameObject and then hands the enabled state along ActivationRules. Start listens to the position
 * markers of every rule's From. When a marker fires, the first rule matching both its interactive
 * and its event name disables From and enables Activate.
 */
using GalteRia.Common.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalteRia.Interaction
{
    [Serializable]
    public class FromToChainItem
    {
        public ClickableInteractive From;
        public string FromEventName;
        public ClickableInteractive Activate;
    }

    [RequireComponent(typeof(ClickableInteractive))]
    public class ClickableChain : MonoBehaviour
{
        private List<ClickableInteractive> allClickableInteractives = new List<ClickableInteractive>();
        private DeBug debug;

        public bool ShowDebug;



        public ClickableInteractive InitialActive;
        public List<FromToChainItem> ActivationRules;

        void Start()
        {
            debug = new DeBug(ShowDebug);

            allClickableInteractives = GetComponents<ClickableInteractive>().ToList();
            allClickableInteractives.ForEach(c => c.enabled = false);
            InitialActive.enabled = true;

            foreach (FromToChainItem fromToChainItem in ActivationRules)
            {
                if (fromToChainItem.From != null)
                {
                    // The subscription is made once per rule, so a From named in two rules calls
                    // the handler twice per trigger, with the same outcome each time.
                    fromToChainItem.From.PositionsEvents.ForEach(x => x.Triggered += From_OnClicked);
                }
            }
        }

        private void From_OnClicked(object sender, TriggerEventArgs e)
        {
            // Rules are matched in list order, so of two rules with the same From and event name
            // only the earlier one applies.
            FromToChainItem item = ActivationRules.FirstOrDefault(x => x.From != null && x.From.Equals(e.Interactive) && x.FromEventName.Equals(e.EventName));
            debug.Log($"chainItem: {item?.From.ClickableName}");

            if (item != null)
            {
                // Disabling From leaves its marker subscriptions in place.
                item.From.enabled = false;
                item.Activate.enabled = true;
            }
        }
    }
}
