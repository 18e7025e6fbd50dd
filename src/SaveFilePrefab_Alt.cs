/*
 * A reduced save-file row with only an edit button. SetupPrefab parses the JSON and sets the label
 * and an optional icon. Edit sends the parsed data out through the server load event. The listener
 * is wired in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

namespace Quamelio
{
    public class SaveFilePrefab_Alt : QuamelioMonoBehaviour
    {
        [QuamelioHeader(null, 0, null, true)]
        [SerializeField]
        private Button editButton;

        [SerializeField]
        private TMP_Text filenameText;

        [SerializeField]
        private Image icon;

        private string saveData;

        private string pdfURL;

        private string id;

        private DateTime timeStamp;

        private ElevatorStateData m_Data;

        /// <summary>
        /// Added on enable and removed on disable, so the row never holds two copies of the
        /// handler.
        /// </summary>
        protected void OnEnable()
        {
            if (editButton != null)
            {
                editButton.onClick.AddListener(OnEdit);
            }
        }

        protected void OnDisable()
        {
            if (editButton != null)
            {
                editButton.onClick.RemoveListener(OnEdit);
            }
        }

        /// <summary>
        /// The label is only displayed; unlike the full row, m_Data keeps the file name from the
        /// JSON.
        /// </summary>
        public void SetupPrefab(string data, string label, Sprite sprite = null)
        {
            m_Data = JsonUtility.FromJson<ElevatorStateData>(data);

            filenameText.text = label;

            // A null sprite leaves the icon already on the prefab.
            if (sprite == null) return; // Don't override to an empty sprite
            icon.sprite = sprite;
        }

        private void OnEdit()
        {
            Debug.Log("Edit Button selected");
            // Does nothing beyond the log line when no listener is attached.
            EventBridge.Server.onLoadSaveData?.Invoke(m_Data);
        }

        public DateTime GetTimeStamp()
        {
            return timeStamp;
        }
    }
}
