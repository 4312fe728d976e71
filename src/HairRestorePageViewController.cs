/*
 * Handles the hair-restore scene's reactions to tools dropped on the character. Each hover handler
 * changes SpriteRenderer hair layers and plays particles and tweens, then calls FinishTool on the
 * tool when its step is done. The magic bottle and empty bowl steps hand off to MagicMedicinePopup
 * and HairColoringPopup. The towel and full-bowl handlers adjust alpha on every hover call, so
 * their thresholds depend on how often the tool reports hovering. Init hides four skeleton slots
 * and loads the hair sprites from the page's sprite cache.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class HairRestorePageViewController : MonoBehaviour {


    public SkeletonAnimation skeletonAnimation;
    public Transform waterLayer;
    public Transform mouthLayer;
    public Transform curlingHair;

    public SpriteRenderer brownHair;
    public SpriteRenderer longBrownHairBack;
    public SpriteRenderer longBrownHairFront;
    public SpriteRenderer curlyBlondHairBack;
    public SpriteRenderer curlyBlondHairFront;
    public SpriteRenderer curlyBrownHairBack;
    public SpriteRenderer curlyBrownHairFront;

    public ParticleSystem hairParticle;

    /// <summary>
    /// Counts water sprites removed by the towel; the towel finishes at 6.
    /// </summary>
    private int m_TowelToolCount;

    public Sprite emptyMagicBottle;

    private int m_curlyHairCount;

    private int m_curlingIronHoverCount;
    private int m_fullBowHoverCount;
    public void Init()
    {
        string[] slotNames = new string[] { "h0", "h1", "h2", "h3" };
        // ShowSlot skips any of these names the skeleton lacks.
        ShowSlot(slotNames, false);

        longBrownHairBack.sprite = BasePageManager.loadedSprite["HairRestore/brown.png"];
        longBrownHairFront.sprite = BasePageManager.loadedSprite["HairRestore/brown_front.png"];
        curlyBlondHairBack.sprite = BasePageManager.loadedSprite["HairRestore/curly_blond.png"];
        curlyBlondHairFront.sprite = BasePageManager.loadedSprite["HairRestore/curly_blond_front.png"];
        curlyBrownHairBack.sprite = BasePageManager.loadedSprite["HairRestore/curly_brown.png"];
        curlyBrownHairFront.sprite = BasePageManager.loadedSprite["HairRestore/curly_brown_front.png"];
    }


    /// <summary>
    /// Running fades are killed first, so a new fade replaces an earlier one instead of competing
    /// with it.
    /// </summary>
    public void FadeWater(float endAlpha,float duaring)
    {
        waterLayer.gameObject.SetActive(true);

        SpriteRenderer[] waters = waterLayer.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < waters.Length; i++)
        {
            waters[i].DOKill();
            waters[i].DOFade(endAlpha,duaring);
        }
    }

    public void WaterLayerColliderEnable()
    {
        Collider2D[] waterColliders = waterLayer.GetComponentsInChildren<Collider2D>();
        foreach(var col in waterColliders)
        {
            col.enabled = true;
        }
    }

    public void OnTowelToolHover(CollisionTriggerTool tool)
    {
       // Each towel hover lowers the touched sprite's alpha by 0.04. From 1 it drops below 0.1
       // after 23 hovers (1 − 23 × 0.04 = 0.08), and then the sprite is destroyed.
       SpriteRenderer spriteRender = tool.currentCollider.GetComponent<SpriteRenderer>();
       Color color = spriteRender.color;
       color.a -= 0.04f;
       spriteRender.color = color;

       if (color.a < 0.1f)
       {
           Destroy(spriteRender.gameObject);
           m_TowelToolCount++;

           // The towel finishes on the sixth removed sprite, and startDragVoicePath is cleared
           // afterwards.
           if (m_TowelToolCount == 6)
           {
               tool.FinishTool();
               tool.startDragVoicePath = null;
           }
       }
    }

    public void OnMagicBottleToolHover(CollisionTriggerTool tool)
    {
        tool.drager.OnEndDrag();
        ShowMagicMedicinePopup(tool.transform);
        // The hit collider is disabled so this collider opens the popup only once.
        tool.currentCollider.enabled = false;
    }

    public void ShowMagicMedicinePopup(Transform tool)
    {
        BasePopUp.Show<MagicMedicinePopup>("MagicMedicinePopup", tool);
    }

    public void OnMagicToolHover(CollisionTriggerTool tool)
    {
        tool.removeIndicator(tool.currentCollider.gameObject.name);
        tool.SetDragEnable(false);

        Vector3 mouthPos = mouthLayer.position;

       // The shake is two 0.1 s rotations to 15 and −15 degrees, looped twice, for 0.4 s in all.
       // Then the bottle sprite empties after 1.2 s and the hair swaps after a 3.5 s delay, fading
       // over 1 s.
       tool.transform.GetComponent<RectTransform>().DOAnchorPos(new Vector2(233,180),0.5f)
       .OnComplete(()=>{
           Sequence mySequence = DOTween.Sequence();
           mySequence.Append(tool.transform.DORotate(new Vector3(0,0,15),0.1f));
           mySequence.Append(tool.transform.DORotate(new Vector3(0,0,-15),0.1f));
           mySequence.Play().SetLoops(2).OnComplete(()=>{
               tool.transform.eulerAngles = Vector3.zero;

               ParticleSystem particle = tool.GetComponentInChildren<ParticleSystem>();
               particle.Play();

               StartCoroutine(ChangeBottleSprite(tool));

               AudioManager.Instance.PlaySoundEffect("Effect/MagicWand",1f,0.8f);
               brownHair.DOFade(0,0.5f).SetDelay(3.5f);
               hairParticle.Play();
               longBrownHairBack.DOFade(1 , 1f).SetDelay(3.5f);
               longBrownHairFront.DOFade(1 , 1f).SetDelay(3.5f)
               .OnComplete(()=>{
                   // The tool is returned and finished only when the long-hair fade ends, about
                   // 4.5 s after the shake.
                   tool.drager.BackPosition();
                   tool.FinishTool();
               });
               
           });
       });
    }

    IEnumerator ChangeBottleSprite(CollisionTriggerTool tool)
    {
        yield return new WaitForSeconds(1.2f);
        tool.tool_default_Image.sprite = emptyMagicBottle;
    }

    public void OnCurlingIronToolHover(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.changeToolAnim(true, true);
        tool.removeIndicators();

        // The bounds center is read once, so all three moves use the collider's position at hover
        // time.
        Vector3 colliderPos = tool.currentCollider.bounds.center;
        StartCoroutine(CurlingIronAnim(colliderPos, tool));
    }

    IEnumerator CurlingIronAnim(Vector3 colliderPos, CollisionTriggerTool tool)
    {
        // Each move takes 0.5 s and is followed by a 1.5 s wait, so the curly fade starts 4.5 s
        // after the hover.
        tool.transform.DOMove(new Vector3(colliderPos.x - 0.1f, colliderPos.y + 2, colliderPos.z), 0.5f);

        yield return new WaitForSeconds(1.5f);
        tool.transform.DOMove(new Vector3(colliderPos.x - 0.6f, colliderPos.y - 2, colliderPos.z), 0.5f);

        yield return new WaitForSeconds(1.5f);
        tool.transform.DOMove(new Vector3(colliderPos.x + 2, colliderPos.y, colliderPos.z), 0.5f);
        
        yield return new WaitForSeconds(1.5f);
        curlyBrownHairBack.DOFade(1 ,0.3f);
        curlyBrownHairFront.DOFade(1 ,0.3f)
        .OnComplete(()=>{
            tool.changeToolAnim(false, true);

            tool.drager.BackPosition();

            // The long hair layers are hidden only after the curly layers have fully faded in, so
            // no bare gap shows.
            longBrownHairBack.gameObject.SetActive(false);
            longBrownHairFront.gameObject.SetActive(false);
            tool.FinishTool();
        });
 
    }

    public void OnEmptyBowToolHover(CollisionTriggerTool tool)
    {
        tool.drager.OnEndDrag();
        ShowHairColoringPopup(tool.transform);
    }

    public void ShowHairColoringPopup(Transform tool)
    {
        BasePopUp.Show<HairColoringPopup>("HairColoringPopup", tool);
    }

    public void OnFullBowToolHover(CollisionTriggerTool tool)
    {
        // Each hover raises the blond alpha of both layers by 0.01. Starting from 0, it passes
        // 0.98 after about 99 hovers.
        tool.removeIndicator(tool.currentCollider.name);

        Color spRendbackColor = curlyBlondHairBack.color;
        spRendbackColor.a += 0.01f;
        curlyBlondHairBack.color = spRendbackColor;
        curlyBlondHairFront.color = spRendbackColor;

        if(spRendbackColor.a > 0.98f)
        {
            spRendbackColor.a = 1;
            curlyBlondHairBack.color = spRendbackColor;

            // Removing the curly brown layers leaves the blond layers as the visible hair.
            Destroy(curlyBrownHairFront.gameObject);
            Destroy(curlyBrownHairBack.gameObject);
            tool.drager.OnEndDrag();
            tool.FinishTool();
        }
    }

    void ShowSlot(string[] slotNames, bool visible)
    {
        foreach (var slotName in slotNames)
        {
            // FindSlot can return null for a name the skeleton lacks, hence the check.
            var slot = skeletonAnimation.skeleton.FindSlot(slotName);
            if (slot != null)
            {
                slot.Visible = visible;
            }
        }
    }

}
