/*
 * Spawns a copy of every hero, lays the copies out in pairs and plays their animations in step,
 * using the first hero's animation as the clock. An on-screen panel steps weapon, helmet and other
 * items forwards or backwards on all heroes at once, and switches them between active and idle
 * poses. Each item slot keeps a counter holding one past the position, among items of that type,
 * of the item currently placed. Both stepping methods rely on this.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemTester : MonoBehaviour {
    bool isTesting = false;
    bool testEveryComination = false;

    List<Hero> createdHeroes = new List<Hero>();

    void Start() {
        var heroes = GameData.GetInstance().allHeroes;
        for (int i = 0; i < heroes.Count; i++) {
            GameObject toAdd = Instantiate(heroes[i].gameObject);
            createdHeroes.Add(toAdd.GetComponent<Hero>());
        }

        PlaceHeroes();
    }

    public int rows = 2;
    int lastPlayedId = -1;
    /// <summary>
    /// Only the first hero is polled. When its animation stops, every hero starts the same
    /// animation id, then the id advances and wraps to zero at the first hero's max id.
    /// </summary>
    void Update() {
        if (!createdHeroes[0].anim.IsPlaying()) {
            for (int i = 0; i < createdHeroes.Count; i++) {
                createdHeroes[i].anim.PlayAnim(lastPlayedId);
            }

            lastPlayedId++;
            // When a full animation cycle finishes during a test run, the next item set is applied
            // before the loop restarts.
            if(lastPlayedId >= createdHeroes[0].anim.GetMaxId()) {
                if (isTesting) {
                    ChangeItems();
                }
                lastPlayedId = 0;
            }
        }
    }

    void ChangeItems() {
        if (testEveryComination) {

        } else {
            // Testing continues while the helmet counter is below the total number of items of all
            // types. Each step strips every item and advances all three slots together.
            if (testingItemHelmet < GameData.GetInstance().allItems.Count) {

                for (int i = 0; i < createdHeroes.Count; i++) {
                    createdHeroes[i].RemoveAllItems();
                }

                int done = 0;
                UseNext(ref testingItemHelmet, ItemTemplate.ItemType.Helmet);
                UseNext(ref testingItemWeapon, ItemTemplate.ItemType.Weapon);
                UseNext(ref testingItemOther, ItemTemplate.ItemType.Other);
            }
        }
    }

    void PlaceHeroes() {
        for (int i = 0; i < createdHeroes.Count; i++) {
            // Heroes are placed two per column. Index 3 gives column 1, so x = 7, and odd indexes
            // go to y = 5 while even ones go to y = -5.
            int row = i / 2;
            createdHeroes[i].transform.position = new Vector3(row * 7, (i % 2) == 0 ? -5 : 5, 0);
        }
    }

    /// <summary>
    /// Per-slot counters passed by reference into UseNext and UsePrevius; the OnGUI labels show
    /// them as they stand.
    /// </summary>
    int testingItem = 0, testingItemHelmet = 0, testingItemOther = 0, testingItemWeapon = 0;
    bool setItemsToActive = false;

    /// <summary>
    /// Removes every item of the given type from every hero, clearing and destroying its object.
    /// Taking off a helmet also removes the hero's hair.
    /// </summary>
    void RemoveCurrent(ItemTemplate.ItemType typeToRemove) {
        for (int i = 0; i < createdHeroes.Count; i++) {
            for (int j = 0; j < createdHeroes[i].items.Count; j++) {
                if (createdHeroes[i].items[j].template.type == typeToRemove) {
                    createdHeroes[i].items[j].Clear();
                    Destroy(createdHeroes[i].items[j].gameObject);
                    createdHeroes[i].items.RemoveAt(j);
                    if(typeToRemove == ItemTemplate.ItemType.Helmet) {
                        createdHeroes[i].RemoveHair();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Steps a slot back one item. With 3 helmets and a counter of 2 (second helmet shown), the
    /// counter becomes 1 and the first helmet is placed. From 0, the counter wraps to 3 and the
    /// last helmet is placed.
    /// </summary>
    public void UsePrevius(ref int at, ItemTemplate.ItemType checkFor) {
        RemoveCurrent(checkFor);

        int currentChecked = 0;
        at--;
        if (at== -1) {
            at = 0;
            for (int i = 0; i < GameData.GetInstance().allItems.Count; i++) {
                if (GameData.GetInstance().allItems[i].type == checkFor) {
                    at = at + 1;
                }
            }
        }
        for (int i = 0; i < GameData.GetInstance().allItems.Count; i++) {
            if (GameData.GetInstance().allItems[i].type == checkFor) {
                //if we find teh one we are supposed to test, set it!
                if (currentChecked == at - 1) {
                    for (int j = 0; j < createdHeroes.Count; j++) {
                        createdHeroes[j].items.Add(Instantiate(GameData.GetInstance().allItems[i].itemObject).GetComponent<ItemObject>());
                        createdHeroes[j].items[createdHeroes[j].items.Count - 1].PlaceOnHero(createdHeroes[j]);
                        if (setItemsToActive) {
                            createdHeroes[j].ActivateItems();
                        } else {
                            createdHeroes[j].IdleItems();
                        }
                    }
                    break;
                } else {
                    currentChecked++;
                }
            }
        }
    }

    /// <summary>
    /// Places the item whose position among items of this type equals the counter, then bumps the
    /// counter. When the counter is past the last such item, nothing is placed and the counter
    /// resets to 0, so the next call starts again from the first item.
    /// </summary>
    public void UseNext(ref int at, ItemTemplate.ItemType checkFor) {
        RemoveCurrent(checkFor);

        int currentChecked = 0;
        bool foundThis = false;

        for (int i = 0; i < GameData.GetInstance().allItems.Count; i++) {
            if (GameData.GetInstance().allItems[i].type == checkFor) {
                //if we find teh one we are supposed to test, set it!
                if (currentChecked == at) {
                    // Each hero gets its own instance of the item, attached to it and then set to
                    // the active or idle pose chosen in the panel.
                    for (int j = 0; j < createdHeroes.Count; j++) {
                        createdHeroes[j].items.Add(Instantiate(GameData.GetInstance().allItems[i].itemObject).GetComponent<ItemObject>());
                        createdHeroes[j].items[createdHeroes[j].items.Count - 1].PlaceOnHero(createdHeroes[j]);
                        if (setItemsToActive) {
                            createdHeroes[j].ActivateItems();
                        } else {
                            createdHeroes[j].IdleItems();
                        }
                    }
                    at++;
                    foundThis = true;
                    break;
                } else {
                    currentChecked++;
                }
            }
        }
        if (!foundThis) {
            at = 0;
        }
    }

    /// <summary>
    /// While a test run is active, only the abort button is drawn. Otherwise the panel shows the
    /// pose toggles, plus one row per item slot with back and forward buttons around the slot's
    /// counter.
    /// </summary>
    public void OnGUI() {
        if (isTesting) {
            if (GUILayout.Button("Abort testing")) {
                isTesting = false;
            }
        } else {
            GUILayout.BeginHorizontal();
            if(GUILayout.Button("Active")){
                setItemsToActive = true;
                for (int i = 0; i < createdHeroes.Count; i++) {
                    createdHeroes[i].ActivateItems();
                }
            }
            if (GUILayout.Button("Pasive")) {
                setItemsToActive = false;
                for (int i = 0; i < createdHeroes.Count; i++) {
                    createdHeroes[i].IdleItems();
                }
            }
            GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();

            if (GUILayout.Button("<")) {
                    UsePrevius(ref testingItemWeapon, ItemTemplate.ItemType.Weapon);
                }

                GUILayout.Label("Weapon" + testingItemWeapon.ToString());

                if (GUILayout.Button(">")) {
                    UseNext(ref testingItemWeapon, ItemTemplate.ItemType.Weapon);
                }
            GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();


                if (GUILayout.Button("<")) {
                    UsePrevius(ref testingItemHelmet, ItemTemplate.ItemType.Helmet);
                }

                GUILayout.Label("Helmet" + testingItemHelmet.ToString());

                if (GUILayout.Button(">")) {
                    UseNext(ref testingItemHelmet, ItemTemplate.ItemType.Helmet);
                }
            GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal();


                if (GUILayout.Button("<")) {
                    UsePrevius(ref testingItemOther, ItemTemplate.ItemType.Other);
                }

                GUILayout.Label("Other" + testingItemOther.ToString());

                if (GUILayout.Button(">")) {
                    UseNext(ref testingItemOther, ItemTemplate.ItemType.Other);
                }
            GUILayout.EndHorizontal();
        }
    }
}
