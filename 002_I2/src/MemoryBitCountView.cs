/*
 * Keeps a text label on the same object showing the MemoryBit amount in the inventory wallet.
 * Start writes the current amount and subscribes to wallet updates, which change the label only
 * for that currency. OnDestroy unsubscribes.
 */
using FrimaEngine;
using TMPro;
using UnityEngine;

public class MemoryBitCountView : MonoBehaviour {

    private TextMeshProUGUI mMemoryBitLabel;
    private Wallet mInventoryWallet;

    public void Start() {
        mInventoryWallet = MonoSingleton<InventoryManager>.Instance.Wallet;

        mInventoryWallet.OnWalletUpdate += OnWalletUpdate;
        
        mMemoryBitLabel = GetComponent<TextMeshProUGUI>();
        // Without a text component the subscription still happens, but the label is never written.
        if (mMemoryBitLabel != null) {
            mMemoryBitLabel.text = mInventoryWallet.GetStoredCurrencyByType(ECurrencyType.MemoryBit).ToString();
        }
    }

    public void OnDestroy() {
        mInventoryWallet.OnWalletUpdate -= OnWalletUpdate;
    }

    private void OnWalletUpdate(ECurrencyType aCurrencyType, int newAmount) {
        if (aCurrencyType == ECurrencyType.MemoryBit && mMemoryBitLabel != null) {
            mMemoryBitLabel.text = newAmount.ToString();
        }
    }
}
