/*
 * Shows a popup over a fading backdrop: Open clones the backdrop under the object named Canvas and
 * fades it in, and Close, which needs Open to have run, fades it out and then destroys backdrop
 * and popup together.
 */
using DG.Tweening;
using UnityEngine;


public class Popup : MonoBehaviour
{
    public GameObject backgroundScreen;

    GameObject m_background;
    CanvasGroup canvasGroup;
    public void Open()
    {
        m_background = Instantiate(backgroundScreen);
        m_background.SetActive(true);

        GameObject canvasObj = GameObject.Find("Canvas");
        m_background.transform.SetParent(canvasObj.transform, false);

        // Taking the popup's index pushes the popup one place later, so it draws over the
        // backdrop.
        m_background.transform.SetSiblingIndex(transform.GetSiblingIndex());
        canvasGroup = m_background.GetComponent<CanvasGroup>();
        canvasGroup.DOFade(1f, 0.8f);

    }

    public void Close(){
        Animator anim = GetComponent<Animator>();
        if(anim.GetCurrentAnimatorStateInfo(0).IsName("Open")) anim.Play("Close");
        canvasGroup.DOFade(0f, 0.4f).OnComplete(RunPopupDestroy);
    }

    void RunPopupDestroy() {
        Destroy(this.m_background);
        Destroy(this.gameObject);
    }

}
