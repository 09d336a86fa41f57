/*
 * Drives a hub panel where the local player edits an avatar or a name, and opening either editor
 * closes the other. Awake wires the two edit buttons, and each editor calls StartEditing, which
 * raises EditStarted once per session. StopEditing ends the session, but first it checks the name
 * against a newline-separated word list; on a match it masks the word and stays open. Otherwise, a
 * name typed during the session, tracked by m_nameInputIsModified, is committed through
 * SetNewPlayerName. That call updates save data, the input field, NameChanged listeners and the
 * game manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GUIPlayerName : MonoBehaviour
{
    [Header("Avatar")]
    public UISprite avatarSprite;
    public GUIButton avatarEditButton;
    public GUITransition avatarEditTransition;
    public UIGrid avatarGrid;
    public GUIElement_HubPlayerAvatar avatarPrefab;

    [Header("Name")]
    public UIInput nameInput;
    public GUIButton nameEditButton;
    public GUITransition recentNamesTransition;
    public UIWidget recentNamesBackground;
    public GUIElementList recentNamesList;

    public int recentNamesBaseHeight = 200;
    public int recentNamesMaxCount = 4;

    public Action EditStarted;
    public Action EditStopped;
    public Action<Item> AvatarChanged;
    public Action<string> NameChanged;

    private List<GUIElement_HubPlayerAvatar> m_avatars = new List<GUIElement_HubPlayerAvatar>();

    /// <summary>
    /// Set by the input's modify callback and cleared when name editing starts or a recent name is
    /// picked, so only text typed in the current session is committed.
    /// </summary>
    private bool m_nameInputIsModified;

    /// <summary>
    /// Guards EditStarted and EditStopped so each fires once per session, even when the player
    /// switches between the two editors.
    /// </summary>
    private bool m_isEditing;
    public bool IsEditing => m_isEditing;

    private void StartEditing()
    {
        if (m_isEditing == false)
        {
            m_isEditing = true;

            if (EditStarted != null)
            {
                EditStarted();
            }
        }
    }

    public void StopEditing()
    {
        // Returns without closing anything when a banned word was just masked, so the panel stays
        // in edit mode and shows the masked name.
        if (ReplaceBannedWord())
        {
            return;
        }

        if (m_isEditing)
        {
            m_isEditing = false;

            avatarEditButton.IsSelected = false;
            avatarEditTransition.Hide();

            if (m_nameInputIsModified)
            {
                SetNewPlayerName(nameInput.value);
            }

            nameEditButton.IsSelected = false;
            recentNamesTransition.Hide();

            if (EditStopped != null)
            {
                EditStopped();
            }
        }
    }

    /// <summary>
    /// Returns true after masking the first listed word found in the name. Every occurrence of that
    /// word becomes a single asterisk, so a word appearing twice yields two asterisks. An empty
    /// name returns false without reading the file.
    /// </summary>
    private bool ReplaceBannedWord()
    {
        if (string.IsNullOrEmpty(nameInput.value))
        {
            return false;
        }

        string resourcePath = "jar:file://" + Application.dataPath + "!/assets/Config/Mod.txt";
        long resourceSize = 0;
        byte[] values = GameTools.ReadFile(resourcePath, out resourceSize);
        string text = GameTools.GetStringByByte(values, resourceSize);
        // Entries are separated by CRLF pairs, and blank lines are dropped.
        string[] textRow = text.Split(new string[]
        {
            "\r\n"
        }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string word in textRow)
        {
            if (!string.Empty.Equals(word) && nameInput.value.Contains(word))
            {
                nameInput.value = nameInput.value.Replace(word, "*");
                return true;
            }
        }

        return false;
    }

    public void OnNameInputSelected()
    {
        StartEditingName();
    }

    public void OnNameInputModified()
    {
        m_nameInputIsModified = true;
    }

    public void OnNameInputSubmitted()
    {
        StopEditing();
        // Deselects the field after StopEditing, whether the name was committed or masked.
        nameInput.isSelected = false;
    }

    private void OnAvatarEditClicked(GUIButton button)
    {
        if (button.IsSelected)
        {
            // Switching to avatar mode first commits any pending typed name, since the name editor
            // is closed here without calling StopEditing. A name with a banned word keeps the name
            // editor open instead, as StopEditing does.
            if (nameEditButton.IsSelected)
            {
                if (m_nameInputIsModified)
                {
                    if (ReplaceBannedWord())
                    {
                        button.IsSelected = false;
                        return;
                    }

                    SetNewPlayerName(nameInput.value);
                }

                nameEditButton.IsSelected = false;
                recentNamesTransition.Hide();
            }

            // Existing elements are looked up by item and reused, so reopening creates elements
            // only for avatars not seen before and re-runs Setup on every shown one. Hidden
            // avatars appear only once unlocked.
            ItemSet avatarSet = ItemManager.Instance.GetItemSet("avatar", "IOS");
            foreach (Item avatarItem in avatarSet.items)
            {
                if (!avatarItem.hidden || avatarItem.Unlocked)
                {
                    GUIElement_HubPlayerAvatar avatarElement = m_avatars.Find(a => a.Avatar == avatarItem);

                    if (avatarElement == null)
                    {
                        GameObject avatarElementGo = NGUITools.AddChild(avatarGrid.gameObject, avatarPrefab.gameObject);
                        avatarElement = avatarElementGo.GetComponent<GUIElement_HubPlayerAvatar>();

                        m_avatars.Add(avatarElement);
                        // Subscribed only when the element is created, so reopening the editor
                        // never stacks click handlers.
                        avatarElement.button.Clicked += OnAvatarClicked;
                    }

                    avatarElement.Setup(avatarItem);
                }
            }

            avatarGrid.Reposition();
            avatarEditTransition.Show();

            StartEditing();
        }
        else
        {
            StopEditing();
        }
    }

    private void OnAvatarClicked(GUIButton button)
    {
        GUIElement_HubPlayerAvatar avatarElement = m_avatars.Find(a => a.button == button);
        // Choosing the avatar that is already active does nothing and leaves the editor open.
        if (avatarElement.Avatar != SaveGameManager.LocalPlayerAvatar)
        {
            SaveGameManager.LocalPlayerAvatar = avatarElement.Avatar;
            avatarSprite.spriteName = avatarElement.Avatar.iconName;

            if (AvatarChanged != null)
            {
                AvatarChanged(avatarElement.Avatar);
            }

            // This may still return early if the name field holds a banned word, though the avatar
            // is already saved.
            StopEditing();

            OnlineManager.Instance.PlayerAvatar = avatarElement.Avatar.name;
        }
    }

    private void OnNameEditClicked(GUIButton button)
    {
        if (button.IsSelected)
        {
            StartEditingName();
        }
        else
        {
            StopEditing();
        }
    }

    private void StartEditingName()
    {
        if (avatarEditButton.IsSelected)
        {
            avatarEditButton.IsSelected = false;
            avatarEditTransition.Hide();
        }

        m_nameInputIsModified = false;
        // The list shows only with more than one recent name, since the current name is filtered
        // out of it. With one or none, the input is selected for typing.
        if (SaveGameManager.RecentPlayerNames.Count > 1)
        {
            recentNamesList.ClearElements();

            string localPlayerName = SaveGameManager.LocalPlayerName;
            
            foreach (string recentName in SaveGameManager.RecentPlayerNames)
            {
                if ((recentName != localPlayerName) && !string.IsNullOrEmpty(recentName))
                {
                    GUIElement_RecentPlayer recentNameElement = recentNamesList.AddElement<GUIElement_RecentPlayer>();
                    recentNameElement.nameLabel.text = recentName;
                    // Assigned with = rather than +=, so an element never carries more than one
                    // handler.
                    recentNameElement.button.Clicked = OnRecentPlayerNameClicked;

                    // Stops once the list holds recentNamesMaxCount entries, 4 by default, even if
                    // more names remain.
                    if (recentNamesList.ElementCount >= recentNamesMaxCount)
                    {
                        break;
                    }
                }
            }

            recentNamesList.UpdateElementPositions();
            // Subtracts the offset, so a base of 200 and an offset of -120 give a background 320
            // tall.
            recentNamesBackground.height = recentNamesBaseHeight - (int)recentNamesList.AccumulatedSizeOffset.y;

            recentNamesTransition.Show();
        }
        else
        {
            nameInput.isSelected = true;
        }

        nameEditButton.IsSelected = true;
        StartEditing();
    }

    private void OnRecentPlayerNameClicked(GUIButton button)
    {
        // Clicks count only while the recent-names list is showing.
        if (recentNamesTransition.IsShowing)
        {
            // Cleared so StopEditing does not commit the picked name a second time, which would
            // re-add it to the recents and raise NameChanged again.
            m_nameInputIsModified = false;

            GUIElement_RecentPlayer recentNameElement = recentNamesList.FindElement<GUIElement_RecentPlayer>(e => e.button == button);
            SetNewPlayerName(recentNameElement.nameLabel.text);

            StopEditing();
        }
    }

    private void SetNewPlayerName(string newPlayerName)
    {
        SaveGameManager.AddRecentPlayerName(newPlayerName);
        SaveGameManager.LocalPlayerName = newPlayerName;

        nameInput.value = newPlayerName;

        if (NameChanged != null)
        {
            NameChanged(newPlayerName);
        }

        GameManager.Instance.SetNickName(newPlayerName);
    }

    void OnEnable()
    {
        // Fills the fields only once save data and items exist; otherwise they keep their earlier
        // values.
        if ((SaveGameManager.IsInstantiated == true) && (ItemManager.Instance != null))
        {
            nameInput.value = OnlineManager.Instance.PlayerName;
            avatarSprite.spriteName = GameTools.GetAvatarIconName();
        }
    }

    void Awake()
    {
        avatarEditButton.Clicked += OnAvatarEditClicked;
        nameEditButton.Clicked += OnNameEditClicked;
    }
}
