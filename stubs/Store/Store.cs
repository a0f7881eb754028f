// Stand-in for the app store's billing service (not rebuilt): nothing is ever sold here, so every
// product answers unpaid unless a test marks it purchased itself.
using System.Collections.Generic;

public static class Store
{
    static readonly HashSet<string> purchased = new HashSet<string>();

    public static List<string> purchasePagesOpened { get; } = new List<string>();

    public static bool IsPurchased(string product) => purchased.Contains(product);

    // Records the request and sells nothing.
    public static void OpenPurchasePage(string product) => purchasePagesOpened.Add(product);

    // For tests only.
    public static void MarkPurchasedByTest(string product, bool value = true)
    {
        if (value)
        {
            purchased.Add(product);
        }
        else
        {
            purchased.Remove(product);
        }
    }
}
