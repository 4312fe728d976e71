// Stand-in for the studio's native plugin bridge (not the real plugins): network check, billing, ad-removal flag.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
    // Hidden object that runs the next-frame answers; Player.Reset destroys it and a fresh bridge is made.
    public class Host : MonoBehaviour { }

    static PluginManager m_instance;
    Host m_host;

    public bool IsAdRemovedByIAP { get; set; }
    // Billing answers unpaid unless a test sets this.
    public bool approvePurchases = false;
    public List<string> purchased = new List<string>();

    public static PluginManager Instance
    {
        get
        {
            if (m_instance == null || m_instance.m_host == null) m_instance = new PluginManager();
            return m_instance;
        }
    }

    PluginManager()
    {
        GameObject go = new GameObject("PluginManager");
        UnityEngine.Object.DontDestroyOnLoad(go);
        m_host = go.AddComponent<Host>();
    }

    public void AddNetworkCheckCallBack(Action<string> cb)
    {
        m_host.StartCoroutine(NextFrame(() =>
        {
            Debug.Log("plugin: network check answered");
            cb("network ok");
        }));
    }

    public void Purchase(string productId, Action<bool> done)
    {
        bool paid = approvePurchases;
        if (paid) purchased.Add(productId);
        Debug.Log("plugin: purchase " + productId + (paid ? " approved" : " refused (unpaid)"));
        m_host.StartCoroutine(NextFrame(() => done(paid)));
    }

    IEnumerator NextFrame(Action action)
    {
        yield return null;
        action();
    }
}
