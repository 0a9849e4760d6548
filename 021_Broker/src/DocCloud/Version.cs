/*
 * Builds the display rows for a document's version history and lays out a branch graph over them.
 * Create turns a version number, its parent and the save action that produced it into a row with a
 * title, a reason text and a default reason brush; only restore actions mark a row as branched.
 * ApplyGraphLayout then walks the rows in list order and decides which sequential connectors show.
 * For each branched row whose parent is also listed, it attaches a curved path string to whichever
 * of the two rows sits lower. Branch and reason colours come from a small index-driven HSL palette
 * that is converted to RGB here.
 */
using BrokerDataClasses;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;

namespace Broker.DocCloud
{
    public class VersionInfo
    {
        /// <summary>
        /// Each row is RowHeight tall and the graph node centre sits GraphCenterY down from its
        /// top, so vertical offsets between rows are whole multiples of RowHeight.
        /// </summary>
        private const double RowHeight = 74;
        private const double GraphCenterX = 75;
        private const double GraphCenterY = 37;
        private const double GraphCircleSize = 28;

        #region Props

        public int Version { get; set; }

        public int? ParentVersion { get; set; }

        public bool IsBranched { get; set; }

        public string Title { get; set; }

        public DateTime CreatedAt { get; set; }

        public string Reason { get; set; }

        public Brush ReasonBrush { get; set; }

        public bool SequentialTopVisible { get; set; }

        public bool SequentialBottomVisible { get; set; }

        /// <summary>
        /// Rebuilt by ApplyGraphLayout; a row holds the lines of every branch edge for which it is
        /// the lower end.
        /// </summary>
        public ObservableCollection<VersionBranchLineInfo> BranchLines { get; private set; } 

        #endregion

        #region Constructor

        /// <summary>
        /// Private, so rows can only be built through Create, which fills every display field.
        /// </summary>
        private VersionInfo()
        {
            BranchLines = new ObservableCollection<VersionBranchLineInfo>();
        }

        #endregion

        /// <summary>
        /// Any action value not listed in the switch throws InvalidOperationException, so each new
        /// save action needs a case here.
        /// </summary>
        public static VersionInfo Create(int version, int? parentVersion, DeclarationSaveAction action, DateTime createdAt)
        {
            var result = new VersionInfo();
            result.Version = version;
            result.ParentVersion = parentVersion;
            result.Title = string.Format("Версия {0}", version);
            result.IsBranched = action == DeclarationSaveAction.VersionRestore;

            switch (action)
            {
                case DeclarationSaveAction.BeforeFLK:
                    result.Reason = "Сохранение перед проверкой ФЛК";
                    break;
                case DeclarationSaveAction.AccessAccepting:
                    result.Reason = "Сохранение при передаче доступа";
                    break;
                case DeclarationSaveAction.Manual:
                    result.Reason = "Ручное сохранение";
                    break;
                case DeclarationSaveAction.DocCountrolRights:
                    result.Reason = "Присвоение авторства";
                    break;
                case DeclarationSaveAction.DecNumberPopulating:
                    result.Reason = "Проставление регистрационного номера";
                    break;
                case DeclarationSaveAction.CloudSync:
                    result.Reason = "Синхронизация в облако";
                    break;
                case DeclarationSaveAction.VersionRestore:
                    // For a restore, parentVersion is the version being restored, and it is
                    // appended to the reason text.
                    result.Reason = "Восстановление версии " + parentVersion;
                    break;
                case DeclarationSaveAction.BeforeVersionRestore:
                    result.Reason = "Сохранение перед восстановлением версии";
                    break;
                default:
                    throw new InvalidOperationException("Неизвестный тип действия, приведшего к созданию версии - " + action.ToString());
            }

            // Fixed opaque, near-white default; ApplyGraphLayout replaces it only for branched
            // rows whose parent is present in the list.
            result.ReasonBrush = new SolidColorBrush(new Color { R = 0xEE, G = 0xF0, B = 0xF2, A = 0xFF });

            result.CreatedAt = createdAt;
            return result;
        }

        /// <summary>
        /// Expects the list in display order, because list indexes are used as row positions; a
        /// null or empty list leaves everything unchanged.
        /// </summary>
        public static void ApplyGraphLayout(IList<VersionInfo> versions)
        {
            if (versions == null || versions.Count == 0)
                return;

            // Maps version number to row and index; ToDictionary throws ArgumentException if two
            // rows share a version number.
            var versionMap = versions
                .Select((version, index) => new { Version = version, VersionNum = version.Version, Index = index })
                .ToDictionary(p => p.VersionNum, p => new { p.Version, p.Index });

            for (int i = 0; i < versions.Count; i++)
            {
                var version = versions[i];
                // Neighbours are found by version number, not by list position: version 5 looks
                // for 6 and 4 anywhere in the list, and a missing one stays null.
                versionMap.TryGetValue(version.Version + 1, out var upperInfo);
                versionMap.TryGetValue(version.Version - 1, out var lowerInfo);

                // Clearing first means repeated calls rebuild the lines instead of adding to them.
                version.BranchLines.Clear();
                // Both conditions drop the straight link between v and v+1 when v+1 is branched:
                // row v hides its top connector and row v+1 hides its bottom one, so that version
                // is joined only by its branch line.
                version.SequentialTopVisible = upperInfo != null && !upperInfo.Version.IsBranched;
                version.SequentialBottomVisible = lowerInfo != null && !version.IsBranched;
            }

            // Sorting by parent, then version, fixes the edge index i, and with it the colour and
            // lane, for a given set of rows.
            var branchVersions = versions
                .Where(p => p.IsBranched && (p.ParentVersion != null) && versionMap.ContainsKey(p.ParentVersion.Value))
                .OrderBy(p => p.ParentVersion.Value)
                .ThenBy(p => p.Version)
                .ToList();

            for (int i = 0; i < branchVersions.Count; i++)
            {
                var version = branchVersions[i];
                int upperIndex = versionMap[version.ParentVersion.Value].Index;
                int lowerIndex = versionMap[version.Version].Index;
                // The line hangs from the lower row and reaches upward with negative offsets:
                // parent at index 1 and child at index 4 give bottom 4, startY 37 + (1-4)*74 =
                // -185 and endY 37.
                int bottomIndex = Math.Max(upperIndex, lowerIndex);
                var bottomVersion = versions[bottomIndex];
                var brush = CreateBranchBrush(i);

                // The reason brush is keyed by version number while the line brush is keyed by
                // edge index, so the two colours of one branch need not match.
                version.ReasonBrush = CreateReasonBrush(version.Version);
                bottomVersion.BranchLines.Add(CreateBranchLine(upperIndex, lowerIndex, bottomIndex, i, brush));
            }
        }

        private static VersionBranchLineInfo CreateBranchLine(int parentIndex, int childIndex, int bottomIndex, int edgeIndex, Brush brush)
        {
            // Cycles four lanes at 137, 149, 161 and 173, so nearby branches bow out by different
            // amounts; edge 5 gives 5 % 4 = 1, which is 149.
            double controlX = 137 + (edgeIndex % 4) * 12;
            double startX = 89;
            double startY = GraphCenterY + (parentIndex - bottomIndex) * RowHeight;
            double endY = GraphCenterY + (childIndex - bottomIndex) * RowHeight;

            // Path mini-language "M x,y1 C cx,y1 cx,y2 x,y2" starts and ends at x 89 and bows
            // right to controlX; InvariantCulture keeps '.' as the decimal separator.
            return new VersionBranchLineInfo
            {
                Data = string.Format(
                    CultureInfo.InvariantCulture,
                    "M {0},{1} C {2},{1} {2},{3} {0},{3}",
                    startX,
                    startY,
                    controlX,
                    endY),
                Brush = brush
            };
        }

        private static Brush CreateBranchBrush(int index)
        {
            // Hue stays in 28..59 because the step of 23 is taken mod 32, and lightness cycles
            // 0.43, 0.48, 0.53: index 1 gives hue 51 and lightness 0.48, index 2 gives hue 42 and
            // lightness 0.53.
            int hue = 28 + ((index * 23) % 32);
            double saturation = 0.78;
            double lightness = 0.43 + (index % 3) * 0.05;
            return new SolidColorBrush(CreateHslColor(hue, saturation, lightness));
        }

        private static Brush CreateReasonBrush(int index)
        {
            // Same hue sequence as the branch brush, but less saturated and lighter (0.63 to
            // 0.73).
            int hue = 28 + ((index * 23) % 32);
            double saturation = 0.69;
            double lightness = 0.63 + (index % 3) * 0.05;
            return new SolidColorBrush(CreateHslColor(hue, saturation, lightness));
        }

        /// <summary>
        /// Standard HSL-to-RGB conversion: chroma sets the strongest channel, x the second, and m
        /// lifts all three. Example hue 51, s 0.78, l 0.48 gives chroma 0.7488, x 0.6365 and m
        /// 0.1056, which is RGB 218, 189, 27.
        /// </summary>
        private static Color CreateHslColor(double hue, double saturation, double lightness)
        {
            // Wraps any hue, including a negative one, into [0,360) before the sextant tests
            // below.
            hue = ((hue % 360) + 360) % 360;
            saturation = Clamp(saturation, 0, 1);
            lightness = Clamp(lightness, 0, 1);

            double chroma = (1 - Math.Abs(2 * lightness - 1)) * saturation;
            double x = chroma * (1 - Math.Abs((hue / 60.0) % 2 - 1));
            double m = lightness - chroma / 2;

            double red;
            double green;
            double blue;

            // Each 60-degree sextant decides which channel gets chroma, which gets x and which
            // stays at zero.
            if (hue < 60)
            {
                red = chroma;
                green = x;
                blue = 0;
            }
            else if (hue < 120)
            {
                red = x;
                green = chroma;
                blue = 0;
            }
            else if (hue < 180)
            {
                red = 0;
                green = chroma;
                blue = x;
            }
            else if (hue < 240)
            {
                red = 0;
                green = x;
                blue = chroma;
            }
            else if (hue < 300)
            {
                red = x;
                green = 0;
                blue = chroma;
            }
            else
            {
                red = chroma;
                green = 0;
                blue = x;
            }

            return Color.FromRgb(
                ToByte(red + m),
                ToByte(green + m),
                ToByte(blue + m));
        }

        private static double Clamp(double value, double min, double max)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }

        private static byte ToByte(double value)
        {
            // Clamps before scaling so rounding error cannot leave the byte range; Math.Round
            // rounds halves to even by default.
            return (byte)Math.Round(Clamp(value, 0, 1) * 255);
        }
    }

    /// <summary>
    /// Data is a path string in coordinates relative to the row that owns it, and Brush is its
    /// colour.
    /// </summary>
    public class VersionBranchLineInfo
    {
        public string Data { get; set; }
        public Brush Brush { get; set; }
    }
}
