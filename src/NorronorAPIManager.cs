using UnityEngine;

/// <summary>
/// Talks to the game portal's sign-in and highscore service, which lives in the web page that hosts
/// the game: each request is a call into the page's script through Application.ExternalCall.
/// </summary>
public class NorronorAPIManager : MonoBehaviour
{
	/// <summary>
	/// The stage whose highscore table the portal shows; ids count from 1.
	/// </summary>
	public class HighscoreData
	{
		public int stageId;
		public string stageName;

		public HighscoreData(int iStageId, string strStageName)
		{
			stageId = iStageId;
			stageName = strStageName;
		}
	}

	public void SaveHighscore(int iScore, uint uStageId, string strStageName)
	{
		Application.ExternalCall("saveHighscore", iScore, uStageId, strStageName);
	}

	public void ShowHighscores(HighscoreData kData)
	{
		Application.ExternalCall("showHighscores", kData.stageId, kData.stageName);
	}
}
