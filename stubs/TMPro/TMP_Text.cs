// Stand-in for TextMesh Pro (TMPro): a text component; rich-text tags are kept as written.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] string m_text;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }
    }
}
