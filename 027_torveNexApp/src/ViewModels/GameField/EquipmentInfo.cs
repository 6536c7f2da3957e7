/*
 * Plain data holder pairing an equipment entry's numeric position with its display name.
 */
using System;

namespace torveNex.App.ViewModels.GameField
{
    public class EquipmentInfo
    {
        public int Index { get; set; }

        public string EquipmentName { get; set; }
    }
}
