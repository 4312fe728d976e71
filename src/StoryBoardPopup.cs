using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A level's storyboard: a picture, its caption and the voice; closes itself after the given
/// seconds (counted once open) or when tapped.
/// </summary>
public class StoryBoardPopup : BasePopUp, IPointerClickHandler
{
    public Image picture;
    public Image text;

    string m_voice;
    float m_seconds;

    public bool isClosed { get { return m_isClosing; } }

    public static StoryBoardPopup ShowStoyBoard(string picture, string text, string voice, float seconds)
    {
        StoryBoardPopup popup = Show<StoryBoardPopup>("StoryBoardPopup", GameObject.Find("/Canvas").transform);
        popup.picture.sprite = SpriteLoader.LoadSprite(picture);
        popup.ChangeTxt(text);
        popup.m_voice = voice;
        popup.m_seconds = seconds;
        return popup;
    }

    public void ChangeTxt(string path)
    {
        text.sprite = SpriteLoader.LoadSprite(path);
    }

    protected override void OnShow()
    {
        base.OnShow();
        AudioManager.Instance.PlaySoundEffect(m_voice);
        CloseDelay(m_seconds);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Close();
    }

    protected override void OnClose()
    {
        base.OnClose();
        // A tap cuts the voice short.
        AudioManager.Instance.StopSoundEffect(m_voice);
    }
}
