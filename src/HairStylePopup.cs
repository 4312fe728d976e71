/*
 * Shows the hair-style picker: icons scale in one after another, and clicking one records the
 * style number on the page view and opens the braiding popup once this one closes. Clicking the
 * style already applied just closes.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class HairStylePopup : BasePopUp
{
    [Header("hair style icon")]
    public Image[] hairs;
    public Transform hair;

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(hair);
    }

    protected override void OnShow()
    {
        base.OnShow();
        float animTime = 0.25f;
        for (int i = 0; i < hairs.Length; i++)
        {
            // Each icon starts 0.2 seconds after the previous one, so the fourth begins at 0.6
            // seconds.
            hairs[i].transform.DOScale(1, animTime).SetEase(Ease.OutBack).SetDelay(i * 0.2f);
        }
    }

    public void OnClickHairIcon(Transform hair)
    {
        string name = hair.gameObject.name;
        // Only the last character is read, so a name like Hair3 gives 3; a non-digit makes
        // int.Parse throw.
        int style = int.Parse(name.Substring(name.Length - 1));
        if (style == HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex
            && HairDecorationPageManager.Instance.pageViewController.isHairStyleShow)
        {
            Close();
            return;
        }
        // Names other than Hair1 to Hair4 leave the stored index unchanged.
        switch (name)
        {
            case "Hair1":
                HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex = 1;
                break;
            case "Hair2":
                HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex = 2;
                break;
            case "Hair3":
                HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex = 3;
                break;
            case "Hair4":
                HairDecorationPageManager.Instance.pageViewController.currentHairStyleIndex = 4;
                break;
        }
        CloseDelay();
        ParticleManager.ParticlePlay("SelectParticle", hair, hair.position);
        AudioManager.Instance.PlaySoundEffect("Effect/theStarsFlash");
        // The braiding popup opens from the clicked icon, and only after this popup has closed.
        onCloseEvent.AddListener(delegate {
            BasePopUp.Show<HairKnitPopup>("HairKnitPopup", hair);
        });
    }
}
