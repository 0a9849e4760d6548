/*
 * Holds one process-wide on/off switch per local check rule, 111 in all, and each starts as true.
 * EnableAll and DisableAll reset every switch at once through SetAll. SetAll finds the switches by
 * reflection instead of listing them. Because of that, a switch added here is covered by both
 * methods with no other change. Any other public static settable bool put in this class would be
 * flipped too.
 */
using System.Reflection;

namespace BrokerDataClasses
{
    /// <summary>
    /// Локальные переключатели правил ФЛК (023 и 027). По умолчанию все включены;
    /// облачный ФЛК выключает их перед запуском локальных правил (DisableAll).
    /// </summary>
    public static class LocalFLKConfig
    {
        /// <summary>
        /// Each switch is an auto-property whose initializer is true, so every rule reads as
        /// enabled until EnableAll, DisableAll or a direct assignment changes it. The initializer
        /// runs before the class is first used, so a value set later is never overwritten by it.
        /// </summary>
        public static bool DT_01_001_Enabled { get; set; } = true;
        public static bool DT_01_002_Enabled { get; set; } = true;
        public static bool DT_02_001_Enabled { get; set; } = true;
        public static bool DT_05_001_Enabled { get; set; } = true;
        public static bool DT_06_001_Enabled { get; set; } = true;
        public static bool DT_08_001_Enabled { get; set; } = true;
        public static bool DT_09_001_Enabled { get; set; } = true;
        public static bool DT_11_001_Enabled { get; set; } = true;
        public static bool DT_11_002_Enabled { get; set; } = true;
        public static bool DT_14_001_Enabled { get; set; } = true;
        public static bool DT_16_001_Enabled { get; set; } = true;
        public static bool DT_20_001_Enabled { get; set; } = true;
        public static bool DT_20_002_Enabled { get; set; } = true;
        public static bool DT_22_001_Enabled { get; set; } = true;
        public static bool DT_24_001_Enabled { get; set; } = true;
        public static bool DT_24_002_Enabled { get; set; } = true;
        public static bool DT_29_001_Enabled { get; set; } = true;
        public static bool DT_30_001_Enabled { get; set; } = true;
        public static bool DT_31_001_Enabled { get; set; } = true;
        public static bool DT_31_002_Enabled { get; set; } = true;
        public static bool DT_31_003_Enabled { get; set; } = true;
        public static bool DT_31_004_Enabled { get; set; } = true;
        public static bool DT_31_005_Enabled { get; set; } = true;
        public static bool DT_31_006_Enabled { get; set; } = true;
        public static bool DT_31_007_Enabled { get; set; } = true;
        public static bool DT_31_008_Enabled { get; set; } = true;
        public static bool DT_31_009_Enabled { get; set; } = true;
        public static bool DT_31_010_Enabled { get; set; } = true;
        public static bool DT_31_011_Enabled { get; set; } = true;
        public static bool DT_31_012_Enabled { get; set; } = true;
        public static bool DT_31_013_Enabled { get; set; } = true;
        public static bool DT_31_014_Enabled { get; set; } = true;
        public static bool DT_31_015_Enabled { get; set; } = true;
        public static bool DT_31_016_Enabled { get; set; } = true;
        public static bool DT_31_017_Enabled { get; set; } = true;
        public static bool DT_31_018_Enabled { get; set; } = true;
        public static bool DT_32_001_Enabled { get; set; } = true;
        public static bool DT_33_001_Enabled { get; set; } = true;
        public static bool DT_33_002_Enabled { get; set; } = true;
        public static bool DT_33_003_Enabled { get; set; } = true;
        public static bool DT_34_001_Enabled { get; set; } = true;
        public static bool DT_34_002_Enabled { get; set; } = true;
        public static bool DT_35_001_Enabled { get; set; } = true;
        public static bool DT_35_002_Enabled { get; set; } = true;
        public static bool DT_36_001_Enabled { get; set; } = true;
        public static bool DT_36_002_Enabled { get; set; } = true;
        public static bool DT_36_003_Enabled { get; set; } = true;
        public static bool DT_36_004_Enabled { get; set; } = true;
        public static bool DT_37_001_Enabled { get; set; } = true;
        public static bool DT_38_001_Enabled { get; set; } = true;
        public static bool DT_39_001_Enabled { get; set; } = true;
        public static bool DT_40_001_Enabled { get; set; } = true;
        public static bool DT_40_002_Enabled { get; set; } = true;
        public static bool DT_40_003_Enabled { get; set; } = true;
        public static bool DT_40_004_Enabled { get; set; } = true;
        public static bool DT_40_005_Enabled { get; set; } = true;
        public static bool DT_40_006_Enabled { get; set; } = true;
        public static bool DT_40_007_Enabled { get; set; } = true;
        public static bool DT_41_001_Enabled { get; set; } = true;
        public static bool DT_42_001_Enabled { get; set; } = true;
        public static bool DT_43_001_Enabled { get; set; } = true;
        public static bool DT_43_002_Enabled { get; set; } = true;
        public static bool DT_43_003_Enabled { get; set; } = true;
        public static bool DT_43_004_Enabled { get; set; } = true;
        public static bool DT_44_001_Enabled { get; set; } = true;
        /// <summary>
        /// The 44 group starts at 003; SetAll works from whichever properties exist, so nothing
        /// needs the numbering to be continuous.
        /// </summary>
        public static bool DT_44_003_Enabled { get; set; } = true;
        public static bool DT_44_004_Enabled { get; set; } = true;
        public static bool DT_44_005_Enabled { get; set; } = true;
        public static bool DT_44_006_Enabled { get; set; } = true;
        public static bool DT_44_007_Enabled { get; set; } = true;
        public static bool DT_44_008_Enabled { get; set; } = true;
        public static bool DT_44_009_Enabled { get; set; } = true;
        public static bool DT_44_010_Enabled { get; set; } = true;
        public static bool DT_44_011_Enabled { get; set; } = true;
        public static bool DT_44_012_Enabled { get; set; } = true;
        public static bool DT_44_013_Enabled { get; set; } = true;
        public static bool DT_44_014_Enabled { get; set; } = true;
        public static bool DT_44_015_Enabled { get; set; } = true;
        public static bool DT_44_016_Enabled { get; set; } = true;
        public static bool DT_44_017_Enabled { get; set; } = true;
        public static bool DT_44_018_Enabled { get; set; } = true;
        public static bool DT_45_001_Enabled { get; set; } = true;
        public static bool DT_45_002_Enabled { get; set; } = true;
        public static bool DT_46_001_Enabled { get; set; } = true;
        public static bool DT_47_001_Enabled { get; set; } = true;
        public static bool DT_47_002_Enabled { get; set; } = true;
        public static bool DT_47_003_Enabled { get; set; } = true;
        public static bool DT_47_004_Enabled { get; set; } = true;
        public static bool DT_47_005_Enabled { get; set; } = true;
        public static bool DT_47_006_Enabled { get; set; } = true;
        public static bool DT_47_007_Enabled { get; set; } = true;
        public static bool DT_47_008_Enabled { get; set; } = true;
        public static bool DT_47_009_Enabled { get; set; } = true;
        public static bool DT_54_001_Enabled { get; set; } = true;
        public static bool DT_54_002_Enabled { get; set; } = true;
        public static bool DT_54_003_Enabled { get; set; } = true;
        public static bool DT_54_004_Enabled { get; set; } = true;
        public static bool DT_54_005_Enabled { get; set; } = true;
        public static bool DT_54_006_Enabled { get; set; } = true;
        /// <summary>
        /// The switches from here on use letter or word groups in place of a column number; SetAll
        /// matches by type, not by name, so it treats them the same.
        /// </summary>
        public static bool DT_A_001_Enabled { get; set; } = true;
        public static bool DT_A_002_Enabled { get; set; } = true;
        public static bool DT_B_001_Enabled { get; set; } = true;
        public static bool DT_B_002_Enabled { get; set; } = true;
        public static bool DT_ExpenseTable_001_Enabled { get; set; } = true;
        public static bool DT_ExpenseTable_002_Enabled { get; set; } = true;
        public static bool DT_ExpenseTable_003_Enabled { get; set; } = true;
        public static bool DT_ExpenseTable_004_Enabled { get; set; } = true;
        public static bool DT_ExpenseTable_005_Enabled { get; set; } = true;
        public static bool DT_ExpenseTable_006_Enabled { get; set; } = true;
        public static bool DT_GoodsList_001_Enabled { get; set; } = true;
        public static bool DT_SecurityLabelCode_001_Enabled { get; set; } = true;

        /// <summary>
        /// Turns every switch back on, which restores the startup state because every initializer
        /// is true.
        /// </summary>
        public static void EnableAll()
        {
            SetAll(true);
        }

        /// <summary>
        /// Turns every switch off; a caller that wants a few rules back must set those switches to
        /// true after this call, not before it.
        /// </summary>
        public static void DisableAll()
        {
            SetAll(false);
        }

        /// <summary>
        /// Assigns value to every switch. Example: SetAll(false) finds the 111 bool properties and
        /// writes false to each, so DT_01_001_Enabled through DT_SecurityLabelCode_001_Enabled all
        /// read false afterwards.
        /// </summary>
        private static void SetAll(bool value)
        {
            // Public | Static limits the search to the class's public static properties. The order
            // GetProperties returns them in is not fixed, which does not matter because each
            // property is set on its own.
            foreach (PropertyInfo property in typeof(LocalFLKConfig).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                // Only writable bool properties are touched; for a property of another type or
                // without a setter, SetValue would throw, so such a property is skipped.
                if (property.PropertyType == typeof(bool) && property.CanWrite)
                {
                    // The target is null because the properties are static, and the last null
                    // passes no index arguments; the value is written through the property's own
                    // setter.
                    property.SetValue(null, value, null);
                }
            }
        }
    }
}
