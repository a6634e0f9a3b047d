/*
 * Builds random names from sections chosen by id: a random base name from the section plus an
 * optional prefix and postfix from that section's own lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class NameGenerator
{
    public class NameSection
    {
        public string sectionId;
        public List<string> names = new List<string>();
        public List<string> preFixes = new List<string>();
        public List<string> postFixes = new List<string>();
    }
    public List<NameSection> nameCategory = new List<NameSection>();

    public void Init(TextAsset names)
    {
    }

    public string GenerateName(string sectionId, string owner)
    {
        for (int i = 0; i < nameCategory.Count; i++)
        {
            if (nameCategory[i].sectionId == sectionId)
            {
                NameSection targetSection = nameCategory[i];
                // The first section with a matching id is used.
                return GetPreFix(i) + targetSection.names[UnityEngine.Random.Range(0, targetSection.names.Count)] + GetPostFix(i);
            }
        }
        Debug.LogError("Unable to find requested section id " + sectionId);
        // An unknown id logs an error and returns the fixed text "Meh".
        return "Meh";
    }

    string GetPreFix(int nameId)
    {
        // Integer Range(0, 100) yields 0 to 99, so 30 rolls in 100 give no prefix: a prefix
        // appears 70% of the time when the list is non-empty.
        if (UnityEngine.Random.Range(0, 100) < 30 || nameId == -1 || nameCategory[nameId].preFixes.Count == 0)
            return string.Empty;
        else return nameCategory[nameId].preFixes[UnityEngine.Random.Range(0, nameCategory[nameId].preFixes.Count)];
    }

    string GetPostFix(int nameId)
    {
        // 80 rolls in 100 give no postfix, so a postfix appears 20% of the time when the list is
        // non-empty.
        if (UnityEngine.Random.Range(0, 100) < 80 || nameId == -1 || nameCategory[nameId].postFixes.Count == 0)
            return string.Empty;
        else return nameCategory[nameId].postFixes[UnityEngine.Random.Range(0, nameCategory[nameId].postFixes.Count)];
    }
}
