/*
 * Provides a base for leaderboard screens that shows and hides its own GameObject and forwards a
 * selected user's details to a shared user info panel. ShowUserData unpacks a row model into name,
 * guild, avatar, description and rank, then turns the equipped list into character visuals for the
 * same panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseLeaderboardItemModel
{
	public int rank;
	public string userName;
	public string userAvatarUrl;
	public string guildName;
	public string userDescription;
}

public class BaseLeaderboardView : MonoBehaviour
{
	[SerializeField] protected UserInfoViewPanel userInfoViewPanel;

	public virtual void Open()
	{
		gameObject.SetActive(true);
	}

	public virtual void Close()
	{
		gameObject.SetActive(false);
	}

	public void ShowCharacter(int characterId, IEnumerable<CharVisualComponent.ShowHeroEquipmentData> equipments)
	{
		userInfoViewPanel.ShowCharacter(characterId, equipments);
	}

	public void ShowBasicUserInfo(string userName, string guildName, string userAvatarUrl, string description, int rank, bool isMineUser = false)
	{
		var tempDescription = description;

		if (string.IsNullOrEmpty(description))
		{
			if (isMineUser)
			{
				tempDescription = "";
			}
			else
			{
				tempDescription = $"Hi! I'm {userName}.";
			}
		}

		// Only the viewer's own profile allows editing the description.
		userInfoViewPanel.SetAbleToChangeDescription(isMineUser);
		userInfoViewPanel.ShowBasicInfo(userName, guildName, userAvatarUrl, tempDescription, rank);
	}

	protected virtual void ShowUserData(BaseLeaderboardItemModel dataModel, string ingame_id, List<BaseLeaderboardEquippedData> equipped, bool isMineUser = false, bool applyUserDataRow = true)
	{
		ShowBasicUserInfo(dataModel.userName, dataModel.guildName, dataModel.userAvatarUrl, dataModel.userDescription, dataModel.rank, isMineUser);

		// Entries without equipment are skipped, and each id is converted with Convert.ToInt32.
		// The query is lazy, so it runs only when the panel enumerates it.
		var equipments = equipped
							.Where(b => b.equipment != null)
							.Select(c => new CharVisualComponent.ShowHeroEquipmentData() { ingame_id = System.Convert.ToInt32(c.equipment.ingame_id), rarity = c.equipment.rarity });

		ShowCharacter(System.Convert.ToInt32(ingame_id), equipments);
	}
}
