/*
 * Gives each tagged GameObject a string id that no other live object shares, and keeps a static
 * map from id to object. Because of ExecuteInEditMode, OnEnable runs in the editor as well. An id
 * is kept if it is free or already belongs to this object; otherwise a new one is generated before
 * the object registers. The public id field is serialized, so an id kept in a scene survives
 * reloads, while a copy that carries the same id gets a new one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio
{
    [System.Serializable]
    [ExecuteInEditMode]
    public class PersistentGameObject : MonoBehaviour
    {
        [ReadOnlyInInspector]
        public string id;

        void OnEnable()
        {
            // A duplicated object arrives with its source's id; that id is already registered to
            // another instance, so it fails this check and is replaced.
            if(!PersistentGameObjectManager.CanKeepID(this))
            {
                GenerateNewId();
                QuamelioLog.Log(id);
            }
            PersistentGameObjectManager.Register(this);
        }

        void GenerateNewId()
        {
            // A new GUID followed by an underscore and the object's name, so the id stays
            // readable.
            id = System.Guid.NewGuid().ToString() + "_" + name;
        }

        private void OnDestroy()
        {
            // Removes whatever entry is stored under this id.
            PersistentGameObjectManager.Unregister(id);
        }
    }

    [System.Serializable]
    [ExecuteInEditMode]
    public static class PersistentGameObjectManager 
    {
        /// <summary>
        /// Static, so it is shared by all scenes and lives as long as the loaded domain does.
        /// </summary>
        static Dictionary<string, PersistentGameObject> m_persistentObjectLookup = new Dictionary<string, PersistentGameObject>();

        public static void Register(PersistentGameObject persistentGameObject)
        {
            // If the id is already present, the first registrant stays and the later one is not
            // added.
            if (!m_persistentObjectLookup.ContainsKey(persistentGameObject.id))
            {
                m_persistentObjectLookup.Add(persistentGameObject.id, persistentGameObject);
            }
        }

        public static void Unregister(string id)
        {
            if (m_persistentObjectLookup != null && m_persistentObjectLookup.ContainsKey(id))
            {
                m_persistentObjectLookup.Remove(id);
            }
        }

        /// <summary>
        /// Returns true when the id is non-empty and is either unregistered or registered to this
        /// same instance; it returns false for a null object, an empty id, or an id held by a
        /// different object.
        /// </summary>
        public static bool CanKeepID(PersistentGameObject persistentGameObject)
        {
            if (persistentGameObject != null)
            {
                if (string.IsNullOrEmpty(persistentGameObject.id) == false)
                {
                    PersistentGameObject registered;
                    if (!m_persistentObjectLookup.TryGetValue(persistentGameObject.id, out registered))
                    {
                        return true; // ID was not registered
                    }

                    if (registered.GetInstanceID() != persistentGameObject.GetInstanceID())
                    {
                        return false; // ID is already registered
                    }
                    return true; // already registered and it's the same object
                }

                return false; // empty ID
            }

            return false; // no object
        }

        /// <summary>
        /// Returns null when no object is registered under the id.
        /// </summary>
        public static PersistentGameObject GetPersistentObjectFromId(string id)
        {
            PersistentGameObject obj;
            m_persistentObjectLookup.TryGetValue(id, out obj);
            return obj;
        }
    }
}
