/*
 * Fills a random subset of fixed slots with pot objects. FillPots first destroys the pots from the
 * previous call. It then reseeds a generator from the current time and picks how many slots to
 * fill. Each pot gets a distinct slot and a random prefab. InstantiatePrefab records every new pot
 * in the pots list, so the next call can remove it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PotGenerator : MonoBehaviour
{
    [SerializeField] Transform[] pots_positions;
    [SerializeField] GameObject[] pot_prefabs;
    [SerializeField] float[] pot_scales;

    System.Random rng;          // "Random Number Generator" variable

    [SerializeField] List<GameObject> pots = new List<GameObject>();

    public void FillPots()
    {
        if (pots.Count != 0)
        {
            // destroy old pots; create new pots
            for (int i = 0; i < pots.Count; i++)
                DestroyImmediate(pots[i]);
            pots.Clear();
        }

        string time = DateTime.Now.ToString();
        // Calls whose time strings hash the same get identical layouts.
        rng = new System.Random(time.GetHashCode());                   // random number generator

        // create n random pots ...
        int number_of_pots = rng.Next(0, pots_positions.Length);    // number_of_pots
        bool[] alr_placed = new bool[pots_positions.Length];
        for (int i = 0; i < pots_positions.Length; i++)
            alr_placed[i] = false;

        // The count is drawn from 0 to Length-1, and this loop runs up to it inclusively, so
        // between 1 and Length pots are placed. With 4 slots and a draw of 2, three pots appear.
        for (int i = 0; i <= number_of_pots; i++)
        {
            int pos;
            // This redraws until it hits a free slot. A free slot always remains, because fewer
            // than Length pots have been placed when each draw starts.
            do
            {
                pos = rng.Next(0, pots_positions.Length);
            } while (alr_placed[pos]);
            alr_placed[pos] = true;

            int prefab = rng.Next(0, pot_prefabs.Length);

            // The scale is looked up with the prefab index, so pot_scales pairs entry for entry
            // with pot_prefabs.
            InstantiatePrefab(pot_prefabs[prefab], pots_positions[pos], pot_scales[prefab]);
        }
    }

    void InstantiatePrefab(GameObject source, Transform parent, float scale)
    {
        GameObject go = Instantiate(source);
        go.transform.SetParent(parent);
        go.transform.localScale = new Vector3(scale, scale, scale);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        pots.Add(go);
    }
}
