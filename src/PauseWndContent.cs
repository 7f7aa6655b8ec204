/*
 * In-game pause window. Opening it pauses CardGameLogic, shows or hides the quit and debug
 * buttons, and syncs the audio toggles. Resume, the debug win and lose buttons, and the back key
 * close the window and resume the game. Reset shows a confirmation popup whose OK button invokes
 * onResetOK. OnResetConfirmed deletes the local data stores and reloads the scene. Quit sends an
 * abandon end-battle request and goes back to the saga menu in its callback.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using MelmeVio.User;

public class PauseWndContent : Gfx2DWindowContent
{
  public Gfx2DRect debugButtonsList ;
  public Gfx2DRect quitButton ;
  public MenuOptionsMenuEntry menuMusic ;
  public MenuOptionsMenuEntry menuSFX ;
  public UnityEvent onResetOK ;

  public void OnResumePressed()
  {
    WindowManager.Instance.CloseWindow (true);
    CardGameLogic.Instance.OnResume();
  }

  public void OnRestartPressed()
  {
    // Restart works only with the server part disabled. Otherwise the press does nothing.
    if (!SystemSettings.EnableServerPart)
    {
      WindowManager.Instance.CloseWindow(true);
      LevelManager.Instance.OnRestart();
    }
  }

  public void OnResetPressed()
  {
    WindowManager.Instance.ShowGenericPopup(
      new GenericPopupContext
      (
          GenericPopupLayoutEnum.TITLE_MESSAGE_BUTTONS,
          "Reset Progress? All your progress will be lost.",
          new System.Collections.Generic.List<GenericPopupButton>()
        {
            new GenericPopupButton("OK", null, null, onResetOK),
            new GenericPopupButton("CANCEL")
        },
        true
      )
    );
  }

  public void OnResetConfirmed()
  {
    //quick and dirty
    NewObjectManager.Delete();
    LocalSettings.Delete();
    User.Instance.ResetLocalData();
    PlayerPrefs.DeleteAll();
    SerializationManager.ResetData();
    // Reloading the active scene after wiping the data restarts everything from an empty state.
    SceneManager.LoadScene(SceneManager.GetActiveScene().name);
  }

  private bool HasQuitButton()
  {
    // Quit is allowed when the server part is off, the game is not multiplayer, or the battle is
    // visible as a tutorial in the saga. SelectedBattle is read only when the first two conditions
    // fail. With the server part on in a multiplayer, non-tutorial battle, this returns false.
    return !SystemSettings.EnableServerPart || (CardGameLogic.Instance.GameType != CardGameType.MULTIPLAYER) || ScenarioManager.Instance.SelectedBattle.isTutorialBattleVisibleInSaga;
  }

  public void OnQuitPressed()
  {
    if (HasQuitButton())
    {
      // Battle statistics are recorded before the game exits, and the quests flag is set so quests
      // are requested again.
      LevelManager.MakeRequestEndBattle(LevelManager.ExitGameState.Abandon, delegate
        {
          BattleStatisticsManager.Instance.OnBattleEnd(LevelManager.ExitGameState.Abandon);
          LevelManager.Instance.ExitGame();
          QuestsManager.Instance.mustRequestQuests = true;
          WindowManager.Instance.OpenSagaBattlesMenuAsync();
        }
      , true) ;
    }
  }

  public void OnDBGWin()
  {
    WindowManager.Instance.CloseWindow (true);
    CardGameLogic.Instance.OnResume();
    // The game resumes first, then the debug result flag is set.
    CardGameLogic.Instance.SetWinDebugBtnPressed (true);
  }

  public void OnDBGLose()
  {
    WindowManager.Instance.CloseWindow (true);
    CardGameLogic.Instance.OnResume();
    CardGameLogic.Instance.SetLoseDebugBtnPressed (true);
  }

  public override void OnOpen()
  {
    base.OnOpen();

    CardGameLogic.Instance.OnPause();

    quitButton.gameObject.SetActive( HasQuitButton() );
    if (debugButtonsList != null)
    {
      debugButtonsList.gameObject.SetActive(SystemSettings.ShowDebugMenus);
    }
    
    // The toggles show the current static audio flags, which OnBtnMusic and OnBtnSFX flip.
    menuMusic.TurnOnOff (AudioManager.musicIsOn);
    menuSFX.TurnOnOff (AudioManager.sfxIsOn);

  }
  
  public override void OnOpenComplete()
  {

    base.OnOpenComplete ();

    Rect2D.RefreshLayout (false);
  }

  public override void OnClose()
  {

    base.OnClose();
  }

  public void OnBtnMusic ()
  {
    AudioManager.musicIsOn = !AudioManager.musicIsOn;
    menuMusic.TurnOnOff (AudioManager.musicIsOn);
    AudioManager.Instance.MusicOnOff (AudioManager.musicIsOn);
  }

  public void OnBtnSFX ()
  {
    AudioManager.sfxIsOn = !AudioManager.sfxIsOn;
    menuSFX.TurnOnOff (AudioManager.sfxIsOn);
    AudioManager.Instance.SFXOnOff (AudioManager.sfxIsOn);
  }

  public void OnBtnSupport ()
  {
  }

  public override void OnKeyBackPressed ()
  {
    // The back key acts as resume.
    OnResumePressed();
  }
}
