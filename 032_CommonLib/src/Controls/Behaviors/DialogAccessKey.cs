/*
 * Assigns keyboard access keys automatically to buttons that opt in through the Auto attached
 * property, so buttons in one window get distinct keys where possible. Setting Auto hooks the
 * button's Loaded event. On each load the handler finds the window, takes or creates that window's
 * set of used keys, strips old underscores from the label and picks the first free character in
 * the order: preferred key, word starts, any letter. The chosen key is stored uppercase in the
 * window's set and marked in the label with an underscore. Buttons share the set in load order,
 * and ResetUsedKeys lets later loads start from empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonLib.Controls.Behaviors;

public static class DialogAccessKey
{
    public static readonly DependencyProperty AutoProperty =
        DependencyProperty.RegisterAttached(
            "Auto",
            typeof(bool),
            typeof(DialogAccessKey),
            new PropertyMetadata(false, OnAutoChanged));

    public static readonly DependencyProperty PreferredProperty =
        DependencyProperty.RegisterAttached(
            "Preferred",
            typeof(string),
            typeof(DialogAccessKey),
            new PropertyMetadata(null));

    /// <summary>
    /// Per-window set of uppercase keys already handed out; it is held on the Window object, not on
    /// the buttons.
    /// </summary>
    private static readonly DependencyProperty UsedKeysProperty =
        DependencyProperty.RegisterAttached(
            "UsedKeys",
            typeof(HashSet<char>),
            typeof(DialogAccessKey),
            new PropertyMetadata(null));

    public static void SetAuto(DependencyObject d, bool v) => d.SetValue(AutoProperty, v);
    public static bool GetAuto(DependencyObject d) => (bool)d.GetValue(AutoProperty);

    public static void SetPreferred(DependencyObject d, string v) => d.SetValue(PreferredProperty, v);
    public static string GetPreferred(DependencyObject d) => (string)d.GetValue(PreferredProperty);

    /// <summary>
    /// Records which set a button added its key to, and which key, so a reload gives that key back
    /// only if the window still holds the same set.
    /// </summary>
    private static readonly DependencyProperty AssignedKeyProperty =
        DependencyProperty.RegisterAttached(
            "AssignedKey",
            typeof(Tuple<HashSet<char>, char>),
            typeof(DialogAccessKey),
            new PropertyMetadata(null));

    private static HashSet<char> GetUsedKeys(DependencyObject d) => (HashSet<char>)d.GetValue(UsedKeysProperty);
    private static void SetUsedKeys(DependencyObject d, HashSet<char> set) => d.SetValue(UsedKeysProperty, set);

    private static void OnAutoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Non-button targets are ignored; the Loaded handler is added when the value turns true
        // and removed when it turns false.
        if (d is not Button btn) return;

        if ((bool)e.NewValue)
        {
            btn.Loaded += ButtonOnLoaded;
        }
        else
        {
            btn.Loaded -= ButtonOnLoaded;
        }
    }

    // --- Button loaded ---
    private static void ButtonOnLoaded(object sender, RoutedEventArgs e)
    {
        if (sender is not Button btn) return;

        // Window.GetWindow is tried first; the visual root is used only if it is itself a Window,
        // otherwise no key is assigned.
        var window = Window.GetWindow(btn) ?? FindRoot(btn) as Window;
        if (window == null) return;

        // A set created here is stored on the window right away, so every later button in the same
        // window finds and extends it.
        var used = GetUsedKeys(window) ?? new HashSet<char>();
        if (GetUsedKeys(window) == null)
            SetUsedKeys(window, used);

        // A key taken by this button on an earlier load is given back before choosing again.
        if (btn.GetValue(AssignedKeyProperty) is Tuple<HashSet<char>, char> prev && ReferenceEquals(prev.Item1, used))
            used.Remove(prev.Item2);
        btn.ClearValue(AssignedKeyProperty);

        // Actual label
        var accessText = FindDescendant<AccessText>(btn);
        // The label comes from the first AccessText in the button's visual tree, or else from
        // plain string content; any other content yields an empty label, and the button is left as
        // it is.
        var label = ExtractRawLabel(btn, accessText);
        if (string.IsNullOrEmpty(label))
            return;

        // New label building
        // Remove old access keys
        label = label.Replace("__", "\u0001")
            .Replace("_", "")
            .Replace("\u0001", "__");

        // By now single underscores are gone while doubled ones survive as literal underscores,
        // e.g. "_Save __As" becomes "Save __As". Only the first character of the trimmed Preferred
        // value is used.
        var preferred = (GetPreferred(btn) ?? "").Trim();
        var candidates = BuildCandidates(label, preferred).ToList();

        // Candidate checking
        var chosen = candidates.FirstOrDefault(c => !used.Contains(char.ToUpperInvariant(c)));
        // Keys are compared in uppercase, so 's' and 'S' count as the same key, and '\0' means no
        // candidate was free. Example: for "Open File" with O already used, the order is O, F, O,
        // p, e, n, F, i, l, e, so F is chosen.
        if (chosen != default(char))
        {
            // Access key assigned
            used.Add(char.ToUpperInvariant(chosen));
            // Saving the set reference with the key means a key taken before a reset is never
            // removed from the new set.
            btn.SetValue(AssignedKeyProperty, Tuple.Create(used, char.ToUpperInvariant(chosen)));

            // New label
            var newText = InsertAccessKey(label, chosen);
            SetAccessText(accessText, btn, newText);
        }
        // Otherwise the label stays without an access key
        else
            SetAccessText(accessText, btn, label);            
    }

    // --- Helper functions ---
    private static DependencyObject FindRoot(DependencyObject d)
    {
        DependencyObject root = d;
        while (true)
        {
            var parent = VisualTreeHelper.GetParent(root);
            if (parent == null) break;
            root = parent;
        }
        return root;
    }

    /// <summary>
    /// Depth-first, pre-order search of the visual tree that returns the first match, or null for a
    /// null root or no match.
    /// </summary>
    private static T? FindDescendant<T>(DependencyObject? root) where T : DependencyObject
    {
        if (root == null) return null;

        int count = VisualTreeHelper.GetChildrenCount(root);
        for (int i = 0; i < count; i++)
        {
            var ch = VisualTreeHelper.GetChild(root, i);
            if (ch is T match)
                return match;

            var inner = FindDescendant<T>(ch);
            if (inner != null)
                return inner;
        }
        return null;
    }

    private static string ExtractRawLabel(Button btn, AccessText? at)
    {
        if (at != null)
            return at.Text ?? "";
        if (btn.Content is string s)
            return s;
        return "";
    }

    /// <summary>
    /// Writes back to where the label came from; with neither an AccessText nor string content,
    /// nothing changes.
    /// </summary>
    private static void SetAccessText(AccessText? at, Button btn, string text)
    {
        if (at != null)
            at.Text = text;
        else if (btn.Content is string)
            btn.Content = text;
    }

    private static string ExtractButtonText(Button btn)
    {
        if (btn.Content is string s) 
            return s;
        if (btn.Content is AccessText at)
            return at.Text ?? "";
        return btn.Content?.ToString() ?? "";
    }

    private static void SetButtonContent(Button btn, string text)
    {
        if (btn.Content is AccessText at)
        {
            at.Text = text;
        }
        else
        {
            btn.Content = text;
        }
    }

    /// <summary>
    /// Yields lazily and may repeat letters, which is harmless because the caller takes the first
    /// free one; the preferred character need not be a letter.
    /// </summary>
    private static IEnumerable<char> BuildCandidates(string label, string? preferred)
    {
        // 1) Preferred first if there's one
        if (!string.IsNullOrEmpty(preferred))
            yield return preferred[0];

        // 2) Beginnings of words (after separator)
        var seps = new[] { ' ', '\t', '-', '—', '/' };
        for (int i = 0; i < label.Length; i++)
        {
            // Index 0, or a position right after a space, tab, hyphen, em dash or slash, counts as
            // a word start.
            bool isBoundary = (i == 0) || seps.Contains(label[i - 1]);
            if ((isBoundary) && char.IsLetter(label[i]))
                yield return label[i];
        }

        // 3) General
        for (int i = 0; i < label.Length; i++)
        {
            if (char.IsLetter(label[i]))
                yield return label[i];
        }
    }

    private static string InsertAccessKey(string label, char ch)
    {
        // The underscore goes before the first case-insensitive match: for "Save As" with S used,
        // A is chosen and the result is "S_ave As".
        int idx = label.IndexOf(ch.ToString(), StringComparison.CurrentCultureIgnoreCase);
        if (idx < 0) return label;
        return label.Insert(idx, "_");
    }

    /// <summary>
    /// The next button load after this creates a fresh set.
    /// </summary>
    public static void ResetUsedKeys(Window window)
    {
        if (window != null)
            SetUsedKeys(window, null!);
    }

    public static HashSet<char>? GetUsedKeysForWindow(Window window)
    {
        if (window == null) return null;
        return GetUsedKeys(window);
    }
}
