/*
 * Plays the opening story as four pages counted by m_storyIndex. Odd pages use ShowStory, an image
 * with one caption and voice clip. Even pages use ShowStorySlide and then ShowSlideAnim, a panning
 * image with two captions. Each step ends by showing the pulsing next button and storing the
 * following step in onNext, which OnClickNext runs once. Reaching index 5 loads MapScene.
 * m_storySoundId tracks the one playing voice clip, which is stopped before another starts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StoryPageManager : GamePageManager
{
    public Image story;
    public Image storySlide;
    public Image textIamge;
    public RectTransform btnNext;

    /// <summary>
    /// A 1-based page counter used in every asset path. ShowStory's argument only chooses the
    /// branch.
    /// </summary>
    private int m_storyIndex = 1;
    string m_storySoundId;
    public System.Action onNext;

    protected override void Init()
    {
        ShowStory(1);
    }

    protected override void OnLoadingRemoved()
    {
    }

    public void ShowStory(int index)
    {
        storySlide.DOKill();
        storySlide.rectTransform.DOKill();
        textIamge.DOKill();

        // Page 1 has no earlier image to cross-fade from, so its sprites are set directly. Later
        // odd pages cross-fade from the slide image.
        if (index == 1)
        {
            story.sprite = loadedSprite[string.Format("Story/StartStory/start_story{0}.png", m_storyIndex)];
            textIamge.sprite = loadedSprite[string.Format("Story/StartStory/story{0}.png", m_storyIndex)];
            textIamge.SetNativeSize();
            textIamge.DOFade(1, 0.1f).OnComplete(() => { ShowNextBtn(); });

            //音效
            if (m_storySoundId != null)
            {
                AudioManager.Instance.StopMusicByGUID(m_storySoundId);
                m_storySoundId = null;
            }
            m_storySoundId = AudioManager.Instance.PlayMusic(string.Format("Voice/StartStory/story{0}", m_storyIndex));
        }
        else
        {
            // Snaps the story image hidden and the slide image visible, then fades the slide out
            // while the story fades in over 0.5 s.
            Color color = story.color;
            color.a = 0;
            story.color = color;

            Color color1 = storySlide.color;
            color1.a = 1;
            storySlide.color = color1;

            Color color2 = textIamge.color;
            color2.a = 0;
            textIamge.color = color2;

            textIamge.DOFade(0, 0.5f);
            storySlide.DOFade(0, 0.5f);
            story.sprite = loadedSprite[string.Format("Story/StartStory/start_story{0}.png", m_storyIndex)];
            story.DOFade(1, 0.5f).OnComplete(() =>
            {
                textIamge.DOFade(1, 0.1f);
                textIamge.sprite = loadedSprite[string.Format("Story/StartStory/story{0}.png", m_storyIndex)];
                textIamge.SetNativeSize();

                //音效
                if (m_storySoundId != null)
                {
                    AudioManager.Instance.StopMusicByGUID(m_storySoundId);
                    m_storySoundId = null;
                }
                m_storySoundId = AudioManager.Instance.PlayMusic(string.Format("Voice/StartStory/story{0}", m_storyIndex));

                ShowNextBtn();
            });
        }
    }

    /// <summary>
    /// The first half of an even page: the story image fades out while storySlide fades in with the
    /// "_1" caption. Its voice starts only after that caption has finished fading in.
    /// </summary>
    void ShowStorySlide(int index)
    {
        story.DOKill();
        story.rectTransform.DOKill();
        textIamge.DOKill();

        Color color = story.color;
        color.a = 1;
        story.color = color;

        Color color1 = storySlide.color;
        color1.a = 0;
        storySlide.color = color1;

        Color color2 = textIamge.color;
        color2.a = 0;
        textIamge.color = color2;

        textIamge.DOFade(0, 0.5f);
        story.DOFade(0, 0.5f);

        // A left-edge anchor and pivot set the start point that ShowSlideAnim pans away from.
        storySlide.rectTransform.anchorMax = new Vector2(0, 0.5f);
        storySlide.rectTransform.anchorMin = new Vector2(0, 0.5f);
        storySlide.rectTransform.pivot = new Vector2(0, 0.5f);
        storySlide.sprite = loadedSprite[string.Format("Story/StartStory/start_story{0}.png", m_storyIndex)];
        storySlide.DOFade(1, 0.5f).OnComplete(() =>
        {
            textIamge.DOFade(1, 0.1f).OnComplete(() =>
            {
                m_storySoundId = AudioManager.Instance.PlayMusic(string.Format("Voice/StartStory/story{0}_1", m_storyIndex));
            });
            textIamge.sprite = loadedSprite[string.Format("Story/StartStory/story{0}_1.png", m_storyIndex)];
            textIamge.SetNativeSize();

            ShowNextSlideBtn();
        });
    }

    /// <summary>
    /// The second half of an even page. After the caption fades out, the anchors and pivot tween
    /// from x=0 to x=1 over 3 s, panning the image. The "_2" caption then appears after a 0.8 s
    /// delay, followed by the next button and the "_2" voice.
    /// </summary>
    void ShowSlideAnim()
    {
        textIamge.DOKill();

        textIamge.DOFade(0, 0.2f).OnComplete(() =>
        {
            storySlide.rectTransform.DOAnchorMax(new Vector2(1, 0.5f), 3);
            storySlide.rectTransform.DOAnchorMin(new Vector2(1, 0.5f), 3);
            storySlide.rectTransform.DOPivot(new Vector2(1, 0.5f), 3);

            textIamge.sprite = loadedSprite[string.Format("Story/StartStory/story{0}_2.png", m_storyIndex)];
            textIamge.SetNativeSize();
            textIamge.DOFade(1, 0.1f).SetDelay(0.8f).OnComplete(() =>
            {
                ShowNextBtn();

                //音效
                if (m_storySoundId != null)
                {
                    AudioManager.Instance.StopMusicByGUID(m_storySoundId);
                    m_storySoundId = null;
                }
                m_storySoundId = AudioManager.Instance.PlayMusic(string.Format("Voice/StartStory/story{0}_2", m_storyIndex));
            });
        });
    }

    void ShowNextBtn()
    {
        btnNext.gameObject.SetActive(true);
        btnNext.localScale = Vector3.zero;
        btnNext.DOScale(Vector3.one, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            // Loops -1 yoyos between 1 and 1.2 without end, until OnClickNext calls
            // btnNext.DOKill.
            btnNext.DOScale(Vector3.one * 1.2f, 1).SetLoops(-1, LoopType.Yoyo);
        });

        onNext = () =>
        {
            // Page order: 2 and 4 go to ShowStorySlide, 3 goes to ShowStory, and 5 loads MapScene.
            m_storyIndex++;

            if (m_storySoundId != null)
            {
                AudioManager.Instance.StopMusicByGUID(m_storySoundId);
                m_storySoundId = null;
            }

            if (m_storyIndex == 5)
            {
                Loading.Create("MapScene", 0.5f);
            }
            else
            {
                if (m_storyIndex % 2 == 1)
                {
                    ShowStory(m_storyIndex);
                }
                else
                {
                    ShowStorySlide(m_storyIndex);
                }
            }
        };
    }

    void ShowNextSlideBtn()
    {
        btnNext.gameObject.SetActive(true);
        btnNext.localScale = Vector3.zero;
        btnNext.DOScale(Vector3.one, 0.5f).SetDelay(0.5f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            btnNext.DOScale(Vector3.one * 1.2f, 1).SetLoops(-1, LoopType.Yoyo);
        });

        // ShowSlideAnim runs only when a voice id is set, which happens once the "_1" caption's
        // fade-in completes.
        onNext = () =>
        {
            //音效
            if (m_storySoundId != null)
            {
                AudioManager.Instance.StopMusicByGUID(m_storySoundId);
                m_storySoundId = null;

                ShowSlideAnim();
            }
        };
    }

    /// <summary>
    /// Kills the button tweens, including the endless yoyo, runs the pending step once and clears
    /// it. The next step's action is assigned later from a tween callback, so clearing here does
    /// not drop it.
    /// </summary>
    public void OnClickNext()
    {
        btnNext.DOKill();
        if (onNext != null) onNext();
        onNext = null;
        btnNext.gameObject.SetActive(false);
    }
}
