/*
 * Map scene buttons. ShowUI waits 0.5 s, shows both buttons and hooks only the home button, which
 * loads HomeScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapUIController : MonoBehaviour
{
    public UIEffect btnMoreGame;
    public UIEffect btnHome;

    public IEnumerator ShowUI()
    {
        yield return new WaitForSeconds(0.5f);
        btnMoreGame.show();
        btnHome.show();

        // Subscribed on each ShowUI run, so a second run adds the handler twice.
        EventTriggerListener.Get(btnHome.gameObject).OnClick += OnHomeBtnClick;
    }

    void OnHomeBtnClick(GameObject go, PointerEventData eventData)
    {
        Loading.Create("HomeScene", 1);
    }
}
