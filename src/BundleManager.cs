/*
 * Keeps one BundleReference per configured bundle and loads or unloads bundles from
 * per-object-name references. Awake sets the static instance, creates the references and hands
 * common-resource bundles to AssetManager. Outside any named scope, every reference change runs
 * UpdateReferences at once. Inside scopes, the update waits until the most recently opened scope
 * ends. UpdateReferences first unloads unreferenced bundles, relinks and frees unused assets, then
 * loads the referenced ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BundleManager : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Set in Awake, so the last BundleManager to wake replaces any earlier one.
    /// </summary>
    public static BundleManager Instance;
    void Awake()
    {
        #region Singleton
        Instance = this;
        #endregion

        // 1) Create the bundle references first

        foreach (var bundle in bundles)
        {
            // Bundles for which Create returns null are skipped and never tracked, so FindBundle
            // returns null for them later.
            BundleReference newRef = BundleReference.Create(bundle);
            if (newRef == null)
                continue;

            m_bundleReferences.Add(newRef);

            // Pass any "common resource" bundles to the AssetManager

            if (newRef.Platform.mode == Bundle.Mode.CommonResources)
                AssetManager.AddCommonResourceBundle(newRef);
        }

        // Called once, after all common-resource bundles have been handed over.
        AssetManager.FinishAddingCommonResourceBundles();
    }
    #endregion

    public List<Bundle> bundles = new List<Bundle>();

    /* Runtime bundle data ... */

    List<BundleReference> m_bundleReferences = new List<BundleReference>();
    /// <summary>
    /// Open scope names in the order they were opened; a name appears at most once, so reopening an
    /// open scope does nothing.
    /// </summary>
    List<string> m_referenceScopes = new List<string>();

    public BundleReference FindBundle(Bundle bundle)
    {
        // Linear search by Bundle identity; returns null for bundles without a reference.
        return m_bundleReferences.Find(b => b.Bundle == bundle);
    }

    /// <summary>
    /// True only if every bundle has a reference and that reference is cached; an empty list gives
    /// true.
    /// </summary>
    public bool IsCached(IList<Bundle> bundles)
    {
        foreach (Bundle b in bundles)
        {
            BundleReference r = FindBundle(b);
            if (r == null)
                return false;

            if (!r.IsCached)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Same rule as IsCached, applied to the loaded state.
    /// </summary>
    public bool IsLoaded(IList<Bundle> bundles)
    {
        foreach (Bundle b in bundles)
        {
            BundleReference r = FindBundle(b);
            if (r == null)
                return false;

            if (!r.IsLoaded)
                return false;
        }

        return true;
    }

    public void BeginReferenceScope(string scopeName)
    {
        if (m_referenceScopes.Contains(scopeName))
            return; 

        m_referenceScopes.Add(scopeName);
    }

    public void EndReferenceScope(string scopeName)
    {
        if (m_referenceScopes.Count == 0 || !m_referenceScopes.Contains(scopeName))
            return;

        // Only closing the newest scope updates. For example, with [A, B], ending A leaves [B] and
        // does not update, while ending B leaves [A] and updates at once.
        if (m_referenceScopes[m_referenceScopes.Count - 1] != scopeName)
        {
            m_referenceScopes.Remove(scopeName); 
            return;
        }

        m_referenceScopes.RemoveAt(m_referenceScopes.Count - 1);
        UpdateReferences();
    }

    public void AddReference(IList<Bundle> bundles, Object obj, bool allowNoScope = false)
    {
        // The object is identified to bundles only by its name.
        AddReference(bundles, obj.name, allowNoScope);
    }

    public void AddReference(IList<Bundle> bundles, string objName, bool allowNoScope = false)
    {
        if (bundles != null)
        {
            foreach (Bundle b in bundles)
            {
                BundleReference r = FindBundle(b);
                if (r != null)
                {
                    r.AddReference(objName);

                    // Moving this reference to the end means it will be the newest bundle to unload, if we can.
                    m_bundleReferences.Remove(r);
                    m_bundleReferences.Add(r);
                }
            }
        }

        // With no open scope the change is applied now; otherwise it waits for a scope to close.
        if (m_referenceScopes.Count == 0)
            UpdateReferences();
    }

    public void RemoveReference(IList<Bundle> bundles, Object obj, bool allowNoScope = false)
    {
        RemoveReference(bundles, obj.name, allowNoScope);
    }

    public void RemoveReference(IList<Bundle> bundles, string objName, bool allowNoScope = false)
    {
        if (bundles != null)
        {
            foreach (Bundle b in bundles)
            {
                BundleReference r = FindBundle(b);
                if (r != null)
                    r.RemoveReference(objName);
            }
        }

        if (m_referenceScopes.Count == 0)
            UpdateReferences();
    }

    /// <summary>
    /// Links only the listed bundles that have a reference; others are skipped.
    /// </summary>
    public void ForceLink(IList<Bundle> bundles)
    {
        foreach (Bundle b in bundles)
        {
            BundleReference r = FindBundle(b);
            if (r == null)
                continue;

            r.LinkAll();
        }
    }

    public void LinkAll()
    {
        foreach (BundleReference r in m_bundleReferences)
            r.LinkAll();
    }

    /// <summary>
    /// Clears the cache of every tracked bundle, whatever its reference state.
    /// </summary>
    public void ClearCachedBundles()
    {
        foreach (BundleReference r in m_bundleReferences)
            r.ClearCache();
    }

    public void ValidateBundleList(List<Bundle> bundles)
    {
    }

    private void UpdateReferences()
    {
        // Unload any unreferenced bundles.
        bool unloaded = false;
        // Unload reports whether it unloaded; relinking and freeing assets happen only if at least
        // one did.
        foreach (BundleReference r in m_bundleReferences)
        {            
            if (r.IsReferenced)
                continue;

            if (r.Unload())
                unloaded = true;
        }

        if (unloaded)
        {
            // Remaining bundles relink their objects before Unity frees assets that nothing uses
            // anymore.
            LinkAll();
            Resources.UnloadUnusedAssets();
        }

        // Load all referenced bundles
        foreach (BundleReference r in m_bundleReferences)
        {
            // Runs after the unload pass; Load is called on every referenced bundle on each
            // update, including bundles already loaded.
            if (!r.IsReferenced)
                continue;

            r.Load();
        }
    }
}
