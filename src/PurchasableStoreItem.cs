/*
 * Store item subclass that adds no members to MenuStoreItem.
 */
using System;
using MenuItemDictionary = System.Collections.Generic.Dictionary<string, System.Object>;

public class PurchasableStoreItem : MenuStoreItem
{
}
