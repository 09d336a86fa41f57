/*
 * Cycles the hub's starting mount on click and shows a sign model for the current mount, with a
 * punch tween once the sign's bundles are loaded. UpdateSign moves bundle references from the old
 * sign to the new one and hides the sign. Each frame, Update either rebuilds the sign for a
 * changed mount config or, once the bundles are loaded, reveals the hidden sign. OnDisable
 * releases the references and clears the config, so after re-enabling, Update rebuilds the sign
 * once the mission reports a mount.
 */
using System;
using UnityEngine;

public class GUIButton_WorldHubStartingMount : GUIButton
{
    [Header("World hub starting mount")]
    public ModelRenderer signModel;

    private MissionStartingMount m_mountConfig;

    private Bundle[] m_signBundles;

    public float punchDuration = 0.5f;

    public float punchScale = 1.25f;

    public override void DoClick()
    {
        // Only when the mission reports that a new mount was selected does it play that mount's
        // select sound and rebuild the sign.
        if (Mission.Instance.SelectNexUnlocktStartingMount())
        {
            SoundManager.Instance.PlaySound(Mission.Instance.GetCurrentStartingMountConfig().selectSound, SoundGroup.UI);
            UpdateSign();
        }
    }

    private void UpdateSign()
    {
        // The old references are dropped before the new ones are added, both inside a scope named
        // after this object.
        BundleManager.Instance.BeginReferenceScope(base.name);
        if (m_signBundles != null)
        {
            BundleManager.Instance.RemoveReference(m_signBundles, base.name, false);
        }
        m_mountConfig = Mission.Instance.GetCurrentStartingMountConfig();
        signModel.model = m_mountConfig.signModel;
        m_signBundles = m_mountConfig.signBundles;
        BundleManager.Instance.AddReference(m_signBundles, base.name, false);
        BundleManager.Instance.EndReferenceScope(base.name);
        // The sign stays hidden until Update finds the new bundles loaded.
        signModel.gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        signModel.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (m_signBundles != null)
        {
            BundleManager.Instance.RemoveReference(m_signBundles, base.name, true);
            m_signBundles = null;
        }
        m_mountConfig = null;
    }

    private void Update()
    {
        if (!Mission.Instance)
        {
            return;
        }
        // Also fires after OnDisable cleared the config, as soon as the mission has a non-null
        // mount.
        if (Mission.Instance.GetCurrentStartingMountConfig() != m_mountConfig)
        {
            UpdateSign();
        }
        else if ((UnityEngine.Object)m_mountConfig != (UnityEngine.Object)null && !signModel.gameObject.activeSelf && BundleManager.Instance.IsLoaded(m_signBundles))
        {
            signModel.gameObject.SetActive(true);
            // Scale is reset and earlier tweens on this transform are killed before the punch, so
            // each reveal starts from scale one.
            base.transform.localScale = Vector3.one;
            Go.killAllTweensWithTarget(base.transform);
            Go.to(base.transform, punchDuration, new GoTweenConfig().scale(punchScale, false).setEaseType(GoEaseType.Punch));
        }
    }
}
