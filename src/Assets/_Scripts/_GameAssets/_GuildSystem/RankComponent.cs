/*
 * Shows a rank either as a cup sprite for places 1 to 3 or as text otherwise.
 */
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;

public class RankComponent : MonoBehaviour
{
	[SerializeField] private Image imageRank;
	[SerializeField] private Sprite[] ranksCup;
	[SerializeField] private GameObject rankTextHolder;
	[SerializeField] private TMPro.TMP_Text textRanks;

	public void SetRank(int rank)
	{
		// Negative ranks show "--"; rank 0 falls to the default case and shows "0".
		if (rank < 0)
		{
			imageRank.gameObject.SetActive(false);
			rankTextHolder.gameObject.SetActive(true);
			textRanks.text ="--";
			return;
		}
		switch (rank)
		{
			case 1:
			case 2:
			case 3:
				// Ranks 1 to 3 map to ranksCup[0] to ranksCup[2], so the array needs at least
				// three sprites.
				imageRank.sprite = ranksCup[rank - 1];
				imageRank.gameObject.SetActive(true);
				rankTextHolder.gameObject.SetActive(false);
				break;
			default:
				imageRank.gameObject.SetActive(false);
				rankTextHolder.gameObject.SetActive(true);
				textRanks.text = $"{rank}";
				break;
		}
	}
}
