/*
 * A profile page that shows a user's name, email and address, either for the signed-in user or for
 * another profile that has a back page. UIShowWithBack records the back page and then shows the
 * page. DoShow fills in the signed-in user's details only when no back page is set, so a caller
 * showing another profile must call SetUserInfo itself. The back button is visible only when a
 * back page exists. Hiding clears the back page, so the next plain Show falls back to the
 * signed-in user.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Quamelio
{
    public class UserUI : QuamelioUI
    {
        [QuamelioHeader]
        [SerializeField] private TMP_Text nameText;
        [SerializeField] private TMP_Text emailText;
        [SerializeField] private TMP_Text addressText;
        [SerializeField] private Button backButton;

        private QuamelioUI m_BackPage;

        protected override void OnEnable()
        {
            base.OnEnable();
            backButton.onClick.AddListener(OnBack);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            backButton.onClick.RemoveListener(OnBack);
        }

        public void SetUserInfo(UserProfile profile)
        {
            // Trim removes the stray space left when either name part is null or empty.
            nameText.text = $"{profile.firstName} {profile.lastName}".Trim();
            emailText.text = profile.email ?? "";

            // Address, city, province and postal code, the empty parts left out.
            List<string> parts = new List<string>();
            // Each part that is null or only whitespace is skipped, so no empty pieces or doubled
            // commas appear; if all four parts are empty, the text is an empty string.
            foreach (string part in new[] { profile.address, profile.city, profile.province, profile.postalCode })
            {
                if (!string.IsNullOrWhiteSpace(part))
                {
                    parts.Add(part.Trim());
                }
            }
            addressText.text = string.Join(", ", parts);
        }

        // Shows this page; its back button hides it and shows backPage.
        public void UIShowWithBack(QuamelioUI backPage)
        {
            m_BackPage = backPage;
            Show();
        }

        protected override void DoShow()
        {
            base.DoShow();

            // Shown from the home hub's User tab: the signed-in user.
            if (m_BackPage == null)
            {
                SetUserInfo(GlobalWebData.userProfile);
            }
            backButton.gameObject.SetActive(m_BackPage != null);
        }

        protected override void DoHide()
        {
            base.DoHide();
            m_BackPage = null;
        }

        private void OnBack()
        {
            QuamelioUI backPage = m_BackPage;
            Hide();
            if (backPage != null)
            {
                backPage.Show();
            }
        }
    }
}
