/*
 * Holds whether the user has purchased, read from meta-profile JSON, and notifies subscribers
 * after each parse.
 */
using Monsu.JSON;

public class UserMetaProfile {
    public delegate void MetaProfileUpdated();

    public event MetaProfileUpdated MetaProfileUpdatedListeners;

    public bool HasUserMadePurchases { get; private set; }

    public void ParseMetaProfile(JSONObject json) {
        // A missing key leaves the previous value unchanged.
        if (json.ContainsKey("donePurchases")) {
            HasUserMadePurchases = json.GetBoolean("donePurchases");
        }

        // Listeners run after every parse, even when the key was absent.
        if (MetaProfileUpdatedListeners != null) MetaProfileUpdatedListeners();
    }

    public void PurchaseMade() {
        // Sets the flag locally without notifying listeners.
        HasUserMadePurchases = true;
    }
}
