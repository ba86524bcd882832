using UnityEngine;

/// <summary>
/// Info screen of the two-player menu. It opens on the searching panel while a Wi-Fi game is
/// looked for; the Show methods switch it to the panel for an opponent that left (before or during
/// the game), a lost connection, or an opponent with another game version.
/// </summary>
public class MultiplayerInfoScreen : MonoBehaviour
{
	public GameObject searchingPanel;
	public GameObject opponentLeftPanel;
	public GameObject opponentLeftMidGamePanel;
	public GameObject disconnectedPanel;
	public GameObject versionMismatchPanel;

	void OnEnable()
	{
		ShowPanel(searchingPanel);
	}

	public void ShowOpponentLeftScreen(bool midGame)
	{
		ShowPanel(midGame ? opponentLeftMidGamePanel : opponentLeftPanel);
	}

	public void ShowDisconnectedScreen()
	{
		ShowPanel(disconnectedPanel);
	}

	public void ShowVersionMismatchScreen()
	{
		ShowPanel(versionMismatchPanel);
	}

	void ShowPanel(GameObject panel)
	{
		GameObject[] panels = { searchingPanel, opponentLeftPanel, opponentLeftMidGamePanel, disconnectedPanel, versionMismatchPanel };
		foreach (GameObject p in panels)
		{
			if (p != null)
			{
				p.SetActive(p == panel);
			}
		}
	}
}
