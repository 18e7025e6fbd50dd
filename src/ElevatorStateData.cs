/*
 * Serializable snapshot of one cabinet design: cab size, pass-through flag, material ids, UI
 * widget state, quote data, per-part visibility and material, and a file name and time stamp.
 * Setters copy values in from the live scene and UI. SetObjectStates fetches the active cabinet
 * through an event and walks its cabinet parts. The private fields are marked SerializeField so
 * Unity's serializers still include them while code reaches them only through the accessors.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    // One design state of the cabinet: what undo/redo restores and what is saved to the server (JsonUtility round-trips it).
    [Serializable]
    public class ElevatorStateData
    {
        [SerializeField] private CabSize cabSize;
        public List<string> matIDList = new List<string>();
        public string ceilingMatID;
        public string railingMatID;
        public string floorMatID;
        public bool isPassThrough;
        public UIStateData uiData = new UIStateData();
        [SerializeField] private QuoteData quoteData;
        [SerializeField] private List<MaterialObjectState> objectStates = new List<MaterialObjectState>();
        public string fileName;
        public string timeStamp;

        public void SetCabSize(CabSize size)
        {
            cabSize = size;
        }

        public CabSize GetCabSize()
        {
            return cabSize;
        }

        public void SetIsPassThrough(bool passThrough)
        {
            isPassThrough = passThrough;
        }

        public void SetQuoteData(QuoteData data)
        {
            quoteData = data;
        }

        public QuoteData GetQuoteData()
        {
            return quoteData;
        }

        public void SetMaterialStates(MaterialStateData materialStates)
        {
            // Copies the list, so later edits to the source material list do not change this
            // snapshot.
            matIDList = new List<string>(materialStates.materialList);
            ceilingMatID = materialStates.ceilingMaterial;
            railingMatID = materialStates.railMaterial;
            floorMatID = materialStates.floorMaterial;
        }

        public void SetUIStateData()
        {
            // A fresh UIStateData each time, so an object held by an earlier snapshot is not
            // refilled.
            uiData = new UIStateData();
            uiData.SetUIStateData();
        }

        // Records, for each cabinet part of the active cabinet, whether it is shown and its material id.
        public void SetObjectStates()
        {
            // The list is replaced before the lookup, so when no cabinet is found the snapshot
            // holds an empty list rather than stale parts.
            objectStates = new List<MaterialObjectState>();

            CabinetManager cabinet = null;
            // Handlers fill cabinet through the ref parameter; with no subscriber it stays null
            // and nothing is recorded.
            EventBridge.Scene.onFetchCabinet?.Invoke(ref cabinet);
            if (cabinet == null)
                return;

            var parts = new List<ElevatorObjectBase>();
            // The true argument includes inactive parts, so hidden parts are still recorded, with
            // isActive false.
            cabinet.gameObject.GetComponentsInChildren(true, parts);
            foreach (var part in parts)
            {
                var mID = part.GetComponent<MaterialID>();
                // activeSelf is the part's own flag, so a part hidden only by a hidden parent is
                // recorded as active. The material id falls back to an empty string when the part
                // has no MaterialID or its id is null.
                objectStates.Add(new MaterialObjectState
                {
                    path = PathUnder(part.transform, cabinet.transform),
                    isActive = part.gameObject.activeSelf,
                    materialID = mID != null ? mID.GetID() ?? "" : "",
                });
            }
        }

        public List<MaterialObjectState> GetObjectStates()
        {
            return objectStates;
        }

        // The transform's path below root, e.g. "Layouts/LayoutA" (what root.Find takes).
        private static string PathUnder(Transform target, Transform root)
        {
            // Builds upward from the target's own name, prepending each ancestor until root, which
            // is left out; e.g. root/Layouts/LayoutA gives "Layouts/LayoutA". If root is not an
            // ancestor, the path runs to the top of the hierarchy.
            string path = target.name;
            for (Transform t = target.parent; t != null && t != root; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }
    }
}
