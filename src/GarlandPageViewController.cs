/*
 * Drives the garland scene's visuals. InitCharacter merges a character carried from level 3 into
 * this scene's character, replacing children that share a name. Collision tool hovers swap the big
 * flower, small flower or leaf sprite, always to variant 1, or open the branch popup. The
 * butterfly hover plays a chained sequence and finishes the tool at its end. The first WearGarland
 * also unlocks the middle tool buttons.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using Spine;

public class GarlandPageViewController : MonoBehaviour {

    public Transform garland;
    public Transform bigFlower;
    public Transform smallFlower;
    public Transform leaf;
    public Transform butterfly;
    public Transform butterfly1;
    public Transform butterfly2;
    public Transform butterfly3;
    public Transform character;
    public ParticleSystem garlandReplaceParticle;
    private Transform m_princess;
    private SkeletonAnimation m_pricessSkeletonAnimation;
    /// <summary>
    /// True until the first WearGarland, which runs the one-time unlock.
    /// </summary>
    private bool m_isGarlandFirstShow = true;
    private void Awake()
    {
        // Butterflies stay hidden until the butterfly sequence starts.
        butterfly1.gameObject.SetActive(false);
        butterfly2.gameObject.SetActive(false);
        butterfly3.gameObject.SetActive(false);

        // Awake needs this child under the object, since its SkeletonAnimation is read right away.
        m_princess = transform.Find("Character"+ "/PrincessLevel4");
        m_pricessSkeletonAnimation = m_princess.GetComponent<SkeletonAnimation>();
    }

    public void InitCharacter()
    {
        // Runs only when level 3 left a character; otherwise this scene's own character is kept as
        // is.
        if (BasePageManager.sharedData.ContainsKey("CharacterLevel3"))
        {
            string[] slotNames = new string[] { "h0", "h1", "h2", "h3" };
            ShowSlot(slotNames, false);

            // Maps each child name of this scene's character to that child. Matched names are
            // removed, so a second carried part with the same name is not placed.
            Dictionary<string, Transform> characterChildren = new Dictionary<string, Transform>();
            for(int i =0; i < character.childCount; i++)
            {
                Transform cchild = character.GetChild(i)
                    ;
                characterChildren[cchild.name] = cchild;
            }

            Transform sCharacter = (BasePageManager.sharedData["CharacterLevel3"] as GameObject).transform;
            // Inactive included: level 3 hid the carried root when its scene closed.
            Transform[] sCharacterChildren = sCharacter.GetComponentsInChildren<Transform>(true);
            // Each active carried descendant, nested ones included, whose name matches a child
            // here takes that child's local position and scale, and the child is destroyed.
            foreach (Transform schild in sCharacterChildren)
            {
                if(schild != sCharacter && schild.gameObject.activeSelf)
                {
                    if (characterChildren.ContainsKey(schild.name))
                    {
                        Transform cchild = characterChildren[schild.name];

                        schild.parent = character;
                        schild.localPosition = cchild.localPosition;
                        schild.localScale = cchild.localScale;
                        characterChildren.Remove(schild.name);

                        Destroy(cchild.gameObject);
                    }
                }
                
            }
            // The carried root and any unmatched parts are destroyed. The key is then removed, so
            // the merge happens only once.
            Destroy(sCharacter.gameObject);

            characterChildren.Clear();
            BasePageManager.sharedData.Remove("CharacterLevel3");
        }
    }

    private void ShowSlot(string[] slotNames, bool visible)
    {
        foreach (string slotName in slotNames)
        {
            Slot slot = m_pricessSkeletonAnimation.skeleton.FindSlot(slotName);
            if (slot != null)
            {
                slot.Visible = visible;
            }
        }
    }

    public void OnBranchToolHover(CollisionTriggerTool tool)
    {
        // Ends the drag itself, passing null event data, before the popup opens.
        tool.drager.OnEndDrag(null);
        ShowBranchPoup(tool.transform);
    }

    public void ShowBranchPoup(Transform tool)
    {
        BasePopUp.Show<BranchPopup>("BranchPopup",tool);
    }

    public void WearGarland()
    {
        garland.gameObject.SetActive(true);
        garlandReplaceParticle.Play();
        if (m_isGarlandFirstShow)
        {
            m_isGarlandFirstShow = false;
            // The loop skips the first and last images of the progress circle; e.g. with 6 images
            // only indices 1 to 4 turn white. The last one is handled by
            // GarlandUIController.FinishTool.
            Image[] fImage = GameObject.Find("Canvas/Left_Anchor/FirstBar/Circle").GetComponentsInChildren<Image>();
            for(int i = 1; i < fImage.Length - 1; i++)
            {
                fImage[i].color = Color.white;
            }

            // The same first-and-last skip over branchTool's sibling tools, which become clickable
            // and have their icons whitened.
            BaseTool[] sTools = GarlandPageManager.Instance.uiController.branchTool.transform.parent.GetComponentsInChildren<BaseTool>();
            for (int i = 1; i < sTools.Length - 1; i++)
            {
                sTools[i].GetComponent<Image>().raycastTarget = true;
                sTools[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
            }
        }
    }

    public void OnHoverBigFlower(CollisionTriggerTool tool)
    {
        tool.removeIndicator(tool.currentCollider.name);
        ChangeBigFlower(1);
        tool.drager.BackPosition();
    }

    public void ChangeBigFlower(int index)
    {
        // E.g. index 1 loads "Garland/BigFlower/big_flower1.png" from StreamingAssets onto
        // bigFlower.
        string path = "Garland/BigFlower/big_flower" + index + ".png";
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,
            path, bigFlower.gameObject));
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        garlandReplaceParticle.Play();
    }

    public void OnHoverSmallFlower(CollisionTriggerTool tool)
    {
        tool.removeIndicator(tool.currentCollider.name);
        ChangeSmallFlower(1);
        tool.drager.BackPosition();
    }

    public void ChangeSmallFlower(int index)
    {
        string path = "Garland/SmallFlower/small_flower" + index + ".png";
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,
            path, smallFlower.gameObject));
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        garlandReplaceParticle.Play();
    }


    public void OnHoverLeaf(CollisionTriggerTool tool)
    {
        tool .removeIndicator(tool.currentCollider.name);
        ChangeLeaf(1);
        tool.drager.BackPosition();
    }

    public void ChangeLeaf(int index)
    {
        string path = "Garland/Leaf/leaf" + index + ".png";
        StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets,
            path, leaf.gameObject));
        AudioManager.Instance.PlaySoundEffect("UI/shiny");
        garlandReplaceParticle.Play();
    }

    public void OnButterflyToolHover(CollisionTriggerTool tool)
    {
        tool.drager.OnEndDrag(null);
        // Input is blocked while the character moves to (0, 2.8) and scales to 0.5 over 2 s; the
        // rest runs when the scale ends.
        BlockLayer.Show("BlockLayer2");
        character.DOLocalMove(new Vector2(0,2.8f), 2);
        character.DOScale(new Vector3(0.5f,0.5f,0.5f), 2).OnComplete(delegate {
            // Plays "buttefly" once, and each completion sets the looping "stand" animation.
            m_pricessSkeletonAnimation.AnimationState.SetAnimation(0, "buttefly", false);
            m_pricessSkeletonAnimation.AnimationState.Complete += delegate (TrackEntry track)
            {
                m_pricessSkeletonAnimation.state.SetAnimation(0, "stand", true);
            }; 
            AudioManager.Instance.PlaySoundEffect("Voice/Level4/butterflies");
            butterfly1.gameObject.SetActive(true);
            DOTweenPath path = butterfly1.GetComponent<DOTweenPath>();
            path.DOPlay();
            // Butterfly1 flies its path and then flaps at half speed.
            path.onComplete.AddListener(delegate {
                butterfly1.GetComponent<SkeletonAnimation>().state.TimeScale = 0.5f;
            });

            butterfly3.gameObject.SetActive(true);
            DOTweenPath path3 = butterfly3.GetComponent<DOTweenPath>();
            path3.DOPlay();
            // Butterfly3 flies first, then hands over to butterfly2; the tool finishes only when
            // butterfly2's path ends.
            path3.onComplete.AddListener(delegate {
                butterfly3.gameObject.SetActive(false);
                butterfly2.gameObject.SetActive(true);
                DOTweenPath path2 = butterfly2.GetComponent<DOTweenPath>();
                path2.DOPlay();
                path2.onComplete.AddListener(delegate {
                    butterfly2.GetComponent<SkeletonAnimation>().timeScale = 0.3f;
                    tool.FinishTool();
                });
            });
        });
    }
}
