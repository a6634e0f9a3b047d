/*
 * Runs registered cleanup delegates in stages. ForceCleanMemory runs the whole small list at once
 * between two garbage collections and sets the state to PREPARING. Update then walks the medium
 * list, and after it the large list, ten delegates per frame, forcing a collection after each
 * batch. It then returns to NOT_ACTIVE.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MemoryManager : MonoBehaviour
{
    public static MemoryManager ourInstance = null;

    public enum MemoryCleanState
    {
        NOT_ACTIVE, PREPARING, CLEANING_MEDIUM, CLEANING_LARGE, RESUMING
    }

    public MemoryCleanState forceCleanUp = MemoryCleanState.NOT_ACTIVE;

    readonly int cleanStepPerFrame = 10;
    /// <summary>
    /// One cursor serves both lists; it is reset to 0 when switching from medium to large and again
    /// at the end.
    /// </summary>
    int atIndex = 0;

    public List<Action> smallCleanUp = new List<Action>();
    public List<Action> mediumCleanUp = new List<Action>();
    public List<Action> largeCleanUp = new List<Action>();

    public static MemoryManager GetInstance()
    {
        return ourInstance;
    }

    void Start()
    {

    }

    void Update()
    {
        // PREPARING defers medium work to the Update after the request.
        if (forceCleanUp == MemoryCleanState.PREPARING)
            forceCleanUp = MemoryCleanState.CLEANING_MEDIUM;

        if (forceCleanUp == MemoryCleanState.CLEANING_MEDIUM)
        {
            // Batches of 10: with 25 entries, frames cover 0-9, 10-19 and 20-24. Then atIndex
            // wraps to 0 and the large list is walked the same way, after which cleaning ends.
            for (int i = atIndex; i < mediumCleanUp.Count && i < atIndex + cleanStepPerFrame; i++)
            {
                // Null entries are removed; i-- keeps the index so the next entry is not skipped,
                // while the batch window still ends at atIndex + 10.
                if (mediumCleanUp[i] != null)
                    mediumCleanUp[i]();
                else mediumCleanUp.RemoveAt(i--);
            }
            atIndex += cleanStepPerFrame;
            GC.Collect();

            // An empty medium list passes this check on the first frame, and the large list starts
            // in the same Update because the next check is a separate if.
            if (atIndex >= mediumCleanUp.Count)
            {
                atIndex = 0;
                forceCleanUp = MemoryCleanState.CLEANING_LARGE;
            }
        }

        if (forceCleanUp == MemoryCleanState.CLEANING_LARGE)
        {
            for (int i = atIndex; i < largeCleanUp.Count && i < atIndex + cleanStepPerFrame; i++)
            {
                if (largeCleanUp[i] != null)
                    largeCleanUp[i]();
                else largeCleanUp.RemoveAt(i--);
            }
            atIndex += cleanStepPerFrame;
            GC.Collect();

            if (atIndex >= largeCleanUp.Count)
            {
                atIndex = 0;
                forceCleanUp = MemoryCleanState.NOT_ACTIVE;
            }
        }
    }

    public void ForceCleanMemory()
    {
        
        GC.Collect();

        // Null small entries are skipped but stay in the list.
        for (int i = 0; i < smallCleanUp.Count; i++)
        {
            if (smallCleanUp[i] != null)
                smallCleanUp[i]();
        }

        GC.Collect();
        forceCleanUp = MemoryCleanState.PREPARING;

    }
}
