/*
 * Drives one tile of a stage-selection list. Initialize must run first: it finds the tile's named
 * children and caches them, and Setup returns early until then. Setup fills the name, unlock tip,
 * stars, selection, lock, score and "new" badge from its arguments and PlayerData.scoreRecords.
 * SetSelected and SetLocked change single markers later, and IsLocked reads the lock marker, so
 * that object's active state is the lock state.
 */
using UnityEngine;

public class StageSlot : MonoBehaviour
{
    private GameObject m_pStar1;
    private GameObject m_pStar2;
    private GameObject m_pStar3;
    private GameObject m_pStageLock;
    private GameObject m_pSelection;
    private GameObject m_pScore;
    private GameObject m_pNew;

    private UITextField m_pStageNameText;
    private UITextField m_pUnlockText;
    private UITextField m_pHighscoreText;
    private UITextField m_pNewText;

    private string m_strStageName;
    private string m_strUnlockTip;

    public void Initialize()
    {
        Transform starsContainer = this.transform.FindChild("starsActive");

        this.m_pStar1 = starsContainer.FindChild("star0").gameObject;
        this.m_pStar2 = starsContainer.FindChild("star1").gameObject;
        this.m_pStar3 = starsContainer.FindChild("star2").gameObject;

        this.m_pUnlockText = this.transform.FindChild("tfUnlockText").gameObject.GetComponent<UITextField>();
        this.m_pScore = this.transform.FindChild("scoreObj").gameObject;
        this.m_pHighscoreText = this.m_pScore.transform.FindChild("tfScoreText").gameObject.GetComponent<UITextField>();
        this.m_pStageNameText = this.transform.FindChild("tfStageName").gameObject.GetComponent<UITextField>();
        this.m_pSelection = this.transform.FindChild("selection").gameObject;
        this.m_pStageLock = this.transform.FindChild("stage_lock").gameObject;
        this.m_pNew = this.transform.FindChild("new").gameObject;
        this.m_pNewText = this.m_pNew.transform.FindChild("tfNewText").gameObject.GetComponent<UITextField>();

        // The "new" badge text is translated once here, not on every Setup.
        this.m_pNewText.text = LocalizationsManager.Instance.GetString("{new}");
    }

    public void Setup(string strStageName, int iStars, bool bSelected, bool bLocked, string strUnlockTip, int iStageIndex)
    {
       if( this.m_pStageNameText == null )
       {
        return;
       }

        // The name text is only rewritten when it differs from the name cached at the end of the
        // previous Setup.
        if (strStageName != this.m_strStageName)
        {
            this.m_pStageNameText.text = strStageName;
        }

        if (strUnlockTip != this.m_strUnlockTip)
        {
            this.m_pUnlockText.text = strUnlockTip;
        }

        // The score is read even for locked stages, so iStageIndex must be a valid index into
        // scoreRecords.
        int iScore = PlayerData.scoreRecords[iStageIndex];

        // A locked stage keeps its old highscore text, but the score object is hidden below
        // anyway.
        if (!bLocked)
        {
            this.m_pHighscoreText.text = iScore.ToString();
        }

        // With iStars 2, star0 and star1 show and star2 is hidden; 3 or more shows all three.
        this.m_pStar1.SetActive(iStars > 0);
        this.m_pStar2.SetActive(iStars > 1);
        this.m_pStar3.SetActive(iStars > 2);

        this.m_pSelection.SetActive(bSelected);
        this.m_pStageLock.SetActive(bLocked);
        this.m_pScore.SetActive(!bLocked && iScore > 0);

        this.m_pUnlockText.gameObject.SetActive(bLocked);
        // The badge shows only on an unlocked stage with a score of zero that is not the first
        // stage.
        this.m_pNew.SetActive(iScore == 0 && !bLocked && iStageIndex > 0);

        this.m_pStageNameText.gameObject.SetActive(!bLocked);
        // These star containers are looked up by name on each Setup rather than cached.
        this.transform.FindChild("starsActive").gameObject.SetActive(!bLocked);
        this.transform.FindChild("stars").gameObject.SetActive(!bLocked);

        this.m_strStageName = strStageName;

    }

    public void SetSelected(bool bValue)
    {
        this.m_pSelection.SetActive(bValue);
    }

    public void SetLocked(bool bValue)
    {
        this.m_pStageLock.SetActive(bValue);
    }

    public bool IsLocked()
    {
        return this.m_pStageLock.activeSelf;
    }

}
