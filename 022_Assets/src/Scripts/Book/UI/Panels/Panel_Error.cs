/*
 * Error panel that sets its title and message texts, then shows itself.
 */
using UnityEngine.UI;

namespace Acronym
{
    public class Panel_Error : Panel_Base
    {
        public Text titleText;
        public Text errorText;

        public void Show(string title, string error)
        {
            titleText.text = title;
            errorText.text = error;
            SetActive(true);
        }
    }
}
