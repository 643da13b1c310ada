/*
 * Data for a pupil's menu selection: the editable entries, the editing and cancelling cutoffs,
 * flags for showing prices and allowing multiple or duplicate orders, the currency, the menu
 * period, balance data, and catalog and copy options.
 */
using System;
using System.Collections.Generic;

namespace SchoolApp.Shared.Models
{
    public class MenuPupilSelectedModel
    {
        public List<MenuPupilEditModel> MenuPupilModels { get; set; }
        public DateTime MenuFirstEditableDay { get; set; }
        /// <summary>
        /// Unlike the first editable day, this one is nullable and may be absent.
        /// </summary>
        public DateTime? MenuFirstCancellableDay { get; set; }

        public List<int> MenuCancellableMealGroupIDs { get; set; }
        public bool ShowPrice { get; set; }
        public bool AllowMultiple { get; set; }
        public bool AllowDuplicate { get; set; }

        public string Currency { get; set; }
        public Tuple<DateTime, DateTime> MenuPeriod { get; set; }

        public bool ShowBlockMessage { get; set; }
        public decimal Balance { get; set; }
        public int BalanceAmountForOrders { get; set; }

        public bool ShowCatalog { get; set; }
        public bool AllowCopyOrdersToEndMonth { get; set; }
    }
}
