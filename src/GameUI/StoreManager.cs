/*
 * Runs the cosmetic store. InitializeStore wires each item's button and reapplies the saved in-use
 * item of every type. A button press buys the item if it is not owned and gold covers its price,
 * then saves it as in use and applies it to the player. Owned ids are kept in PlayerPrefs as a
 * comma-separated list per type, and free items count as owned. Calling InitializeStore again adds
 * a second listener to every button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataScripts;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    [Serializable]
    public class StoreItem
    {
        public StoreItemType type;
        public int id;
        public int price;
        public Texture texture;
        public Color shirtColor;
        public Button button;
    }

    public class StoreManager : MonoBehaviour
    {
        public static StoreManager Instance { get; private set; }

        public List<StoreItem> items;
        public GameObject storePanel;
        public BonusLevelCharactersController bonusLevelCharactersController;

        private void Awake()
        {
            Instance = this;
        }

        public void InitializeStore()
        {
            foreach (var item in items)
            {
                // The lambda captures each item from its own loop pass.
                item.button.onClick.AddListener(() => OnItemPressed(item));
            }

            foreach (StoreItemType type in Enum.GetValues(typeof(StoreItemType)))
            {
                var itemsOfType = items.FindAll(i => i.type == type);
                // Every type needs at least one item, since the first item of the type is the
                // default when nothing is saved. A saved id must match an item of that type.
                var idInUse = PlayerPrefs.GetInt(PlayerPrefKeys.StoreItemInUse(type), itemsOfType[0].id);
                ApplyItem(itemsOfType.Find(i => i.id == idInUse));
            }
        }

        public void Show(bool value)
        {
            storePanel.SetActive(value);
        }

        public StoreItem GetItemDataFromTexture(Texture texture)
        {
            // Returns the first item with that texture, or null if none has it.
            return items.Find(i => i.texture == texture);
        }

        private void OnItemPressed(StoreItem item)
        {
            if (!IsBought(item))
            {
                if (GameManager.Instance.GoldCount < item.price)
                {
                    // Without enough gold nothing changes, and the item is not selected.
                    return;
                }

                GameManager.Instance.GoldCount -= item.price;
                var key = PlayerPrefKeys.PurchasedStoreItems(item.type);
                var purchased = PlayerPrefs.GetString(key, "");
                // For example, "" becomes "4", and then "4,7" after buying item 7.
                PlayerPrefs.SetString(key, purchased == "" ? item.id.ToString() : $"{purchased},{item.id}");
            }

            PlayerPrefs.SetInt(PlayerPrefKeys.StoreItemInUse(item.type), item.id);
            ApplyItem(item);
        }

        private bool IsBought(StoreItem item)
        {
            // Split(',') gives whole ids, so "17" never matches id 1. An empty string splits to
            // one empty entry, which matches no id.
            return item.price == 0 ||
                   PlayerPrefs.GetString(PlayerPrefKeys.PurchasedStoreItems(item.type), "").Split(',')
                       .Contains(item.id.ToString());
        }

        private void ApplyItem(StoreItem item)
        {
            switch (item.type)
            {
                case StoreItemType.Character:
                    PlayerController.Instance.SetCharacterType(item.id);
                    break;
                case StoreItemType.SkinTexture:
                    // A skin goes to both the player and the bonus level characters so they look
                    // the same.
                    PlayerController.Instance.SetCharacterTexture(item.texture);
                    bonusLevelCharactersController.SetCharacterTexture(item.texture);
                    break;
                case StoreItemType.FinishDance:
                    PlayerController.Instance.SetAnimation(item.id);
                    break;
            }
        }
    }
}
