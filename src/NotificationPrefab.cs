/*
 * Holds a notification entry's heading and body text components and provides setters and getters
 * that write and read their displayed strings.
 */
using TMPro;
using UnityEngine;
using Quamelio;

namespace Quamelio
{
public class NotificationPrefab : QuamelioMonoBehaviour
{
    [SerializeField] TMP_Text headingText;
    [SerializeField] TMP_Text bodyText;

    public void SetHeadingText(string text)
    {
        headingText.text = text;
    }

    public string GetHeadingText()
    {
        return headingText.text;
    }

    public void SetBodyText(string text)
    {
        bodyText.text = text;

    }

    public string GetBodyText()
    {
        return bodyText.text;
    }
}
}
