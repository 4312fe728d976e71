/*
 * Applies the hair-decoration choices to the character: tool hover callbacks and icon clicks load
 * numbered sprites from StreamingAssets into separate renderers for hair, fringe, highlight, bow
 * and tail, with a sound and a particle burst. The chosen style lives in currentHairStyleIndex,
 * which the style popup sets. ChangeHairStyle maps that index to hairType, which in turn picks the
 * bow, tail and particle variants. Per-decoration show flags and last indices let a later style
 * change redraw decorations already placed. The first style change also hides the skeleton's
 * default hair slots and re-enables the sibling tool buttons, which relies on OnHoverComb having
 * stored the comb tool.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;
using Spine.Unity;

public class HairDecorationPageViewController : BaseView 
{
    public enum HairType
    {
        None,
        SingleBraid,
        DoubleBraid,
    }
	public Transform character;

    public ParticleSystem doubleBraidReplaceParticle;
    public ParticleSystem singleBraidReplaceParticle;
    public ParticleSystem doubleTailReplaceParticle;
    public ParticleSystem singleTailReplaceParticle;
    public ParticleSystem FringeReplaceParticle;
    public SkeletonAnimation skeletonAnimation;

    public SpriteRenderer hairStyle;
    public SpriteRenderer hairBow;
    public SpriteRenderer hairTail;
    public SpriteRenderer fringe;
    public SpriteRenderer highlight;

    /// <summary>
    /// Set by the style popup before ChangeHairStyle runs; it is also part of every highlight file
    /// name.
    /// </summary>
    [HideInInspector]
    public int currentHairStyleIndex;
    [HideInInspector]
    public HairType hairType;


    /// <summary>
    /// Last index drawn for each decoration, kept so a style change can redraw it.
    /// </summary>
    private int currentHairHighlightIndex;
    private int currentHairBowIndex;
    private int currentHairTailIndex;

    private BaseTool m_combTool;

    /// <summary>
    /// True once any style has been applied; the style popup closes without changes when the same
    /// style is clicked again.
    /// </summary>
    [HideInInspector]
    public bool isHairStyleShow;
    private bool m_isHightlightShow;
    private bool m_isHairBowShow;
    private bool m_isHairTailShow;
    /// <summary>
    /// Guards the one-time setup at the end of ChangeHairStyle.
    /// </summary>
    private bool m_isFirstChangeHairStyle = true;

    public void InitSkeletonAnimation()
    {
        // Loops the stand animation on track 0.
        skeletonAnimation.state.SetAnimation(0, "stand", true);
    }

    /// <summary>
    /// 用梳子拖动梳子工具头，按住出现选择发型弹出界面
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverComb(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.removeIndicator(tool.currentCollider.name);
        // The tool dips 0.5 units and back in three 0.8 second yoyo passes before the style popup
        // opens; dragging stays off until then.
        tool.transform.DOMoveY(tool.transform.position.y - 0.5f, 0.8f).SetLoops(3, LoopType.Yoyo).OnComplete(() => {
            BasePopUp.Show<HairStylePopup>("HairStylePopup", tool.transform);
            tool.drager.BackPosition();
            tool.SetDragEnable(true);
            // Stored for ChangeHairStyle, which walks this tool's siblings on the first style
            // change.
            m_combTool = tool;
        });
    }

    /// <summary>
    /// 改变发型
    /// </summary>
    /// <param name="hairStyleIndex"></param>
    public void ChangeHairStyle(int hairStyleIndex)
    {
        isHairStyleShow = true;
        // The hair image is keyed on the argument, while ShowHighlight builds its file name from
        // currentHairStyleIndex.
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, @"HairDecoration/hair/hair" + hairStyleIndex + ".png", hairStyle.gameObject));
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        HairType lastHairType = hairType;
        // Styles 1, 3 and 4 are single braids and style 2 is a double braid; any other index keeps
        // the previous hairType and plays no particle.
        if (hairStyleIndex == 1 || hairStyleIndex == 3 || hairStyleIndex == 4)
        {
            hairType = HairType.SingleBraid;
            singleBraidReplaceParticle.Play();
        }
        else if (hairStyleIndex == 2)
        {
            hairType = HairType.DoubleBraid;
            doubleBraidReplaceParticle.Play();
        }
        // Highlights are redrawn on every style change because their file name includes the style
        // number.
        if (m_isHightlightShow)
        {
            ShowHighlight(currentHairHighlightIndex);
        }
        // Bow and tail files depend only on hairType, so they are redrawn only when the type
        // flips, e.g. from style 1 to 2, and not from 1 to 3.
        if (lastHairType != hairType)
        {
            if (m_isHairBowShow)
                ShowHairBow(currentHairBowIndex);
            if (m_isHairTailShow)
                ShowHairTail(currentHairTailIndex);
        }

        if (m_isFirstChangeHairStyle)
        {
            // Hides the skeleton's h0 to h3 slots, once, the first time a sprite style replaces
            // them.
            string[] slotNames = { "h0", "h1", "h2", "h3" };
            ShowSlot(slotNames,false);
            m_isFirstChangeHairStyle = false;
            Image[] circleBg = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<Image>();
            foreach (var item in circleBg)
            {
                item.color = Color.white;
            }
            // Turns raycasting back on for every tool image under the comb tool's parent, so the
            // other tools can receive input.
            BaseTool[] tools = m_combTool.transform.parent.GetComponentsInChildren<BaseTool>();
            foreach (var item in tools)
            {
                item.GetComponent<Image>().raycastTarget = true;
            }
        }
    }
    private void ShowSlot(string[] slotNames,bool visible)
    {
        foreach (var item in slotNames)
        {
            // Slots missing from the skeleton are skipped.
            var slotObject = skeletonAnimation.skeleton.FindSlot(item);
            if (slotObject != null)
                slotObject.Visible = visible;
        }
    }

    /// <summary>
    /// 用梳子拖动刘海工具头，显示刘海
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverFringe(CollisionTriggerTool tool)
    {
        // The first fringe always uses variant 1; later variants come through ChangeFringe.
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, @"HairDecoration/liuhai/liu_hai1.png", fringe.gameObject));
        tool.drager.BackPosition();
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        tool.removeIndicator(tool.currentCollider.name);
        FringeReplaceParticle.Play();
    }

    /// <summary>
    /// 改变刘海
    /// </summary>
    /// <param name="index"></param>
    public void ChangeFringe(int index)
    {
        var url = @"HairDecoration/liuhai/liu_hai" + index + ".png";
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(LoadSpriteAndReplace(url, fringe));
        FringeReplaceParticle.Play();
    }

    /// <summary>
    /// 梳子拖动髪挑头，跳出添加髪挑弹出界面
    /// </summary>
    /// <param name="tool"></param>
    public void OnHoverHighlight(CollisionTriggerTool tool)
    {
        tool.SetDragEnable(false);
        tool.removeIndicator(tool.currentCollider.gameObject.name);
        // The tool moves above the collider's centre and sweeps down 3 units in three yoyo passes;
        // a double braid repeats this on the right side before the highlight appears. Other hair
        // types get no animation here.
        if (hairType == HairType.DoubleBraid)
        {
            tool.drager.dragTarget.DOMove(new Vector3(tool.currentCollider.bounds.center.x - 0.3f, tool.currentCollider.bounds.center.y + 1, tool.currentCollider.bounds.center.z), 0.5f).OnComplete(() => {
                tool.drager.dragTarget.DOMoveY(tool.drager.dragTarget.position.y - 3, 1f).SetLoops(3, LoopType.Yoyo).OnComplete(() => {
                    tool.drager.dragTarget.DOMove(new Vector3(tool.currentCollider.bounds.center.x + 1, tool.currentCollider.bounds.center.y + 1, tool.currentCollider.bounds.center.z), 0.5f).OnComplete(() => {
                        tool.drager.dragTarget.DOMoveY(tool.drager.dragTarget.position.y - 3, 1f).SetLoops(3, LoopType.Yoyo).OnComplete(() => {
                            ShowHighlight(1);
                            doubleBraidReplaceParticle.Play();
                            tool.drager.BackPosition();
                            // Opens the highlight icon bar so a different variant can be chosen.
                            HairDecorationPageManager.Instance.uicontroller.ShowSecondBar(HairDecorationPageManager.Instance.uicontroller.highlightIconsBar);
                        });
                    });
                });
            });
        }
        else if (hairType == HairType.SingleBraid)
        {
            tool.drager.dragTarget.DOMove(new Vector3(tool.currentCollider.bounds.center.x - 0.3f, tool.currentCollider.bounds.center.y + 1, tool.currentCollider.bounds.center.z), 0.5f).OnComplete(() => {
                tool.drager.dragTarget.DOMoveY(tool.drager.dragTarget.position.y - 3, 1f).SetLoops(3, LoopType.Yoyo).OnComplete(() => {
                    ShowHighlight(1);
                    singleBraidReplaceParticle.Play();
                    tool.drager.BackPosition();
                    HairDecorationPageManager.Instance.uicontroller.ShowSecondBar(HairDecorationPageManager.Instance.uicontroller.highlightIconsBar);
                });
            });
        }
    }

    /// <summary>
    /// 改变髪挑
    /// </summary>
    /// <param name="go"></param>
    public void ChangeHighlight(GameObject go)
    {
        if (!m_isHightlightShow)
        {
            m_isHightlightShow = true;
        }
        // Icon names end in an underscore and a zero-based number; adding 1 gives the one-based
        // file index, so an icon ending in _2 loads variant 3. A non-numeric suffix makes
        // int.Parse throw.
        string idxStr = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int index = int.Parse(idxStr) + 1;
        // Clicking the variant already shown does nothing beyond setting the show flag.
        if (index == currentHairHighlightIndex)
            return;	
        if (hairType == HairType.DoubleBraid)
        {
            doubleBraidReplaceParticle.Play();
        }
        else if (hairType == HairType.SingleBraid)
        {
            singleBraidReplaceParticle.Play();
        }
        ShowHighlight(index);
    }


    private void ShowHighlight(int index)
    {
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        // For style 2 and index 3 this is hair2_tiao3.png.
        string url = "HairDecoration/tiaoran/hair" + currentHairStyleIndex + "_tiao" + index + ".png";
        Debug.Log(currentHairStyleIndex + "------currentHairStyleIndex");
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, highlight.gameObject));
        currentHairHighlightIndex = index;
        // The flag and index let ChangeHairStyle redraw this highlight later.
        m_isHightlightShow = true;
    }
	
    /// <summary>
    /// 梳子拖动发簪头，显示发簪
    /// </summary>
    public void OnHoverHairBow(CollisionTriggerTool tool)
    {
        // The first bow is always variant 1, drawn in the form that matches the current hairType.
        ShowHairBow(1);
        tool.drager.BackPosition();
        tool.removeIndicator(tool.currentCollider.name);
        if (hairType == HairType.DoubleBraid)
        {
            doubleBraidReplaceParticle.Play();
        }
        else if (hairType == HairType.SingleBraid)
        {
            singleBraidReplaceParticle.Play();
        }

    }

    public void ChangeHairBow(GameObject go)
    {
        if (!m_isHairBowShow)
        {
            m_isHairBowShow = true;
        }
        // Same zero-based suffix rule as ChangeHighlight.
        string idxStr = go.name.Substring(go.name.LastIndexOf("_") + 1);
        int index = int.Parse(idxStr) + 1;
        if (index == currentHairBowIndex)
            return;
        if (hairType == HairType.DoubleBraid)
        {
            doubleBraidReplaceParticle.Play();
        }
        else if (hairType == HairType.SingleBraid)
        {
            singleBraidReplaceParticle.Play();
        }
        ShowHairBow(index);
    }
    /// <summary>
    /// 改变发簪
    /// </summary>
    /// <param name="index">指定类型</param>
    private void ShowHairBow(int index)
    {
        string url = string.Empty;
        // Double braids use the hair2_ prefixed set and single braids use the plain set.
        if (hairType == HairType.DoubleBraid)
        {
            url = "HairDecoration/fashi/hair2_fa_shi" + index + ".png";
                
        }
        else if (hairType == HairType.SingleBraid)
        {
            url = "HairDecoration/fashi/fa_shi" + index + ".png";
        }
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, hairBow.gameObject));
        // Recorded so a later braid-type change redraws the same variant from the other set.
        currentHairBowIndex = index;
        m_isHairBowShow = true;
    }
    /// <summary>
    /// 梳子拖动发尾头，显示发尾
    /// </summary>
    public void OnHoverHairTail(CollisionTriggerTool tool)
    {
        ShowHairTail(1);
        tool.drager.BackPosition();
        tool.removeIndicator(tool.currentCollider.name);
        // The tail has its own pair of particles, chosen by hairType, instead of the braid ones.
        if (hairType == HairType.DoubleBraid)
        {
            doubleTailReplaceParticle.Play();
        }
        else if (hairType == HairType.SingleBraid)
        {
            singleTailReplaceParticle.Play();
        }

    }

    public void ChangeHairTail(GameObject go)
    {
        if (!m_isHairTailShow)
        {
            m_isHairTailShow = true;
        }
        string idxStr = go.name.Substring(go.name.LastIndexOf("_") + 1);
        // Same suffix rule: an icon ending in _0 selects tail variant 1.
        int index = int.Parse(idxStr) + 1;
        if (index == currentHairTailIndex)
            return;
        if (hairType == HairType.DoubleBraid)
        {
            doubleTailReplaceParticle.Play();
        }
        else if (hairType == HairType.SingleBraid)
        {
            singleTailReplaceParticle.Play();
        }
        ShowHairTail(index);
    }
    /// <summary>
    /// 改变发尾
    /// </summary>
    /// <param name="index">指定类型</param>
    private void ShowHairTail(int index)
    {
        string url = string.Empty;
        if (hairType == HairType.DoubleBraid)
        {
            // As with the bow, hairType chooses the tail's file set, with a hair2_ prefix for
            // double braids.
            url = "HairDecoration/fawei/hair2_fa_wei" + index + ".png";
        }
        else if (hairType == HairType.SingleBraid)
        {
            url = "HairDecoration/fawei/fa_wei" + index + ".png";
        }
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, url, hairTail.gameObject));
        currentHairTailIndex = index;
        m_isHairTailShow = true;
    }
}
