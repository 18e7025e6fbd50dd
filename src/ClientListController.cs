/*
 * Rebuilds a list of user-profile entries each time the server event bridge delivers a new user
 * list. OnSetUsersList destroys the old entries, creates one prefab per profile under
 * contentObject, and records them in m_ProfileList. It then reapplies the last sort mode through
 * SortUsers, which copies the sorted order into sibling indices.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quamelio {

    public class ClientListController : QuamelioMonoBehaviour {

        [SerializeField] private GameObject userPrefab = null;
        [SerializeField] private Transform contentObject = null;

        /// <summary>
        /// Holds the entries from the last rebuild in sorted order; this is the only list SortUsers
        /// reorders.
        /// </summary>
        private List<UserClient_Prefab> m_ProfileList = new List<UserClient_Prefab>();
        /// <summary>
        /// Sort mode read by SortUsersList: 0 is first name A to Z, 1 is first name Z to A, 2 is
        /// last name A to Z, 3 is last name Z to A, and any other value behaves like 0.
        /// </summary>
        private int m_SortedBy = 0;
        //======================================================================================

        private void OnEnable() {
            EventBridge.Server.onSetUsersList += OnSetUsersList;
        }

        private void OnDisable() {
            EventBridge.Server.onSetUsersList -= OnSetUsersList;
        }

        public void ClearAllUsers() {
        }

        private void OnSetUsersList(List<UserProfile> clientList) {
            // First, clear out the previous list, if any
            foreach (UserClient_Prefab current in FindObjectsOfType(typeof(UserClient_Prefab)))
            {
                // Destroy takes effect at the end of the frame, and the search covers every active
                // UserClient_Prefab in the scene, not only those under contentObject.
                Destroy(current.gameObject);
            }

            m_ProfileList.Clear();

            // Then, create the new list
            foreach (UserProfile client in clientList)
            {
                // Creating a new client-profile object
                UserClient_Prefab prefab = Instantiate(userPrefab, contentObject).GetComponent<UserClient_Prefab>();
                prefab.SetUserName(client.firstName + " " + client.lastName);
                prefab.SetProfile(client);
                m_ProfileList.Add(prefab);
            }

            SortUsers(m_SortedBy);
        }

        public void SortUsers(int sortBy) {
            // With fewer than two entries this returns before storing sortBy, so m_SortedBy keeps
            // its earlier value.
            if (m_ProfileList.Count <= 1) { return; }

            m_SortedBy = sortBy;
            m_ProfileList.Sort(SortUsersList);

            for (int i = 0; i < m_ProfileList.Count; i++) {
                // Setting index i for each entry in turn reorders the children so their hierarchy
                // order matches the sorted list.
                m_ProfileList[i].transform.SetSiblingIndex(i);
            }
        }

        private int SortUsersList(UserClient_Prefab user1, UserClient_Prefab user2) {
            //    A to Z，根据首字母进行A~Z的排序。
            //    Z to A，根据首字母进行Z~A的排序。
            switch (m_SortedBy) {
                // Example: "Ann" against "Bob" gives a negative result in mode 0, so Ann sorts
                // first; mode 1 swaps the arguments, so Bob sorts first.
                case 0: return user1.GetProfile().firstName.CompareTo(user2.GetProfile().firstName);
                case 1: return user2.GetProfile().firstName.CompareTo(user1.GetProfile().firstName);
                case 2: return user1.GetProfile().lastName.CompareTo(user2.GetProfile().lastName);
                case 3: return user2.GetProfile().lastName.CompareTo(user1.GetProfile().lastName);
                default: return user1.GetProfile().firstName.CompareTo(user2.GetProfile().firstName);
            }
        }
    }
}
