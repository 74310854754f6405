/*
 * Extends profile storage to several profiles keyed by AvatarType. It creates, renames, deletes
 * and loads profiles, and activates one with a game edition and difficulty. It also stores a
 * selected difficulty per edition and gives star and token totals for each edition and difficulty.
 */
using System;
using System.Collections.Generic;

public interface IUserProfileManager: IProfileInfoStorage
{
    void ActivateProfile(AvatarType avatar, GameEdition selectedGameEdition, int selectedDifficulty);
    Dictionary<AvatarType, String> ProfileNames { get; }
    AvatarType ActiveProfile { get; }
    int GetSelectedDifficulty(GameEdition edition);
    void SetSelectedDifficulty(GameEdition hourOfCode, int difficultySelected);
    bool HasActiveProfile { get; }
    void CreateProfile(AvatarType avatar, string name);
    void DeleteProfile(AvatarType avatar);
    void LoadProfiles();
    void EditProfileName(AvatarType avatar, string newName);
    int GetTotalStars(GameEdition edition, int difficulty);
    int GetTotalTokens(GameEdition edition, int difficulty);
}
