/*
 * Spawns popups from a prefab: Start caches the object named Canvas, and each OpenPopup call
 * parents a new copy under it and opens it, so calls must come after Start.
 */
using UnityEngine;
public class PopupOpener : MonoBehaviour
{
    public GameObject popupPrefab;

    protected Canvas m_canvas;

    protected void Start()
    {
        m_canvas = GameObject.Find("Canvas").GetComponent<Canvas>();
    }

    public virtual void OpenPopup()
    {
        GameObject popup = Instantiate(popupPrefab);
        popup.SetActive(true);

        popup.transform.SetParent(m_canvas.transform, false);
        popup.GetComponent<Popup>().Open();
    }
}
