/*
 * Login dialog with a second mode for password recovery; an animator switches between the two. The
 * buttons only record selectedButton and raise onLoginButtonClick or onRecoverButtonClick, leaving
 * the outcome to the caller. email reads whichever email field the current mode uses, and each
 * mode switch copies the typed email across. Fields take invalidInputFieldColor while their check
 * fails. _switching blocks Escape until an animation event reports that the transition has
 * finished.
 */
using System;
using Sysavan.Core;
using Sysavan.Core.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Sysavan.Presentation.Account
{
  public class LoginBox: DialogBox
  {
    public enum SelectedButton
    {
      Login,
      Recover,
      Cancel
    }
    public Action onLoginButtonClick;
    public Action onRecoverButtonClick;
    public Color invalidInputFieldColor = Color.red;
    [Header("Buttons")]
    public Button cancelLoginButton;
    public Button cancelRecoverButton;
    public Button closeButton;
    public Button forgotPasswordButton;
    public Button loginButton;
    public Button recoverButton;
    [Header("InputFields")]
    public TMP_InputField loginEmailInputField;
    public TMP_InputField passwordInputField;
    public TMP_InputField recoverEmailInputField;
    public Animator switchAnimator;
    Color _defaultInputFieldColor;
    string _loginModeTitle;
    string _recoverModeTitle;
    bool _switching;
    bool recoverMode;
    /// <summary>
    /// Reads the recover field in recover mode and the login field otherwise, so IsEmailValid
    /// checks the field in use.
    /// </summary>
    public string email => recoverMode ? recoverEmailInputField.text : loginEmailInputField.text;
    public string password => passwordInputField.text;
    public SelectedButton selectedButton { get; protected set; }

    public override void Escape()
    {
      if (_switching)
        return;
      Close(SelectedButton.Cancel);
      base.Escape();
    }

    public bool IsEmailValid() => EmailValidator.Verifies(email);
    /// <summary>
    /// Counts characters only: a length of 6 passes and 5 fails.
    /// </summary>
    public bool IsPasswordValid() => password.Length >= 6;

    public LoginBox Open(string loginModeTitle, string recoverModeTitle)
    {
      _loginModeTitle = loginModeTitle;
      _recoverModeTitle = recoverModeTitle;
      title = loginModeTitle;
      Open();
      return this;
    }

    protected override void Awake()
    {
      base.Awake();

      loginButton?.onClick.AddListener(OnLoginButtonClick);
      recoverButton?.onClick.AddListener(OnRecoverButtonClick);
      closeButton?.onClick.AddListener(() => Close(SelectedButton.Cancel));
      cancelLoginButton?.onClick.AddListener(() => Close(SelectedButton.Cancel));
      cancelRecoverButton?.onClick.AddListener(SwitchToLoginMode);
      forgotPasswordButton?.onClick.AddListener(SwitchToRecoverMode);
      loginEmailInputField.onValueChanged.AddListener(value => OnEmailValidation(loginEmailInputField, value));
      recoverEmailInputField.onValueChanged.AddListener(value => OnEmailValidation(recoverEmailInputField, value));
      passwordInputField.onValueChanged.AddListener(value => OnPasswordValidation(passwordInputField, value));

      // Read from the login email field once, then restored on all three fields whenever their
      // input is valid.
      _defaultInputFieldColor = loginEmailInputField.targetGraphic.color;
    }

    protected void Close(SelectedButton selectedButton)
    {
      this.selectedButton = selectedButton;
      Close();
    }

    /// <summary>
    /// Called by animation events with "true" or "false"; bool.Parse throws on any other text. It
    /// clears _switching in recover mode on the end-frame event, or in login mode on the
    /// start-frame event. For example, after switching to recover mode a "false" event is ignored.
    /// </summary>
    void OnAnimationEventSwitchToRecoverMode(string endFrameBoolString)
    {
      var endFrame = bool.Parse(endFrameBoolString);
      var goingOut = recoverMode && endFrame;
      var comingIn = !recoverMode && !endFrame;

      if (!goingOut && !comingIn)
        return;

      _switching = false;
    }

    void OnEmailValidation(TMP_InputField inputField, string value)
    {
      // Checks email rather than value, so in recover mode an edit to the login field is judged by
      // the recover field's text.
      inputField.targetGraphic.color = IsEmailValid() ? _defaultInputFieldColor : invalidInputFieldColor;
    }

    void OnLoginButtonClick()
    {
      selectedButton = SelectedButton.Login;
      onLoginButtonClick?.Invoke();
    }

    void OnPasswordValidation(TMP_InputField inputField, string value)
    {
      inputField.targetGraphic.color = IsPasswordValid() ? _defaultInputFieldColor : invalidInputFieldColor;
    }

    void OnRecoverButtonClick()
    {
      selectedButton = SelectedButton.Recover;
      onRecoverButtonClick?.Invoke();
    }

    /// <summary>
    /// Does nothing when already in login mode. It sets _switching so that Escape waits for the
    /// animation to finish.
    /// </summary>
    void SwitchToLoginMode()
    {
      if (!recoverMode)
        return;

      _switching = true;
      recoverMode = false;
      switchAnimator.SetBool("SwitchToRecoverMode", false);
      title = _loginModeTitle;
      // Copies the typed email back so both modes keep the same address.
      loginEmailInputField.text = recoverEmailInputField.text;
    }

    void SwitchToRecoverMode()
    {
      if (recoverMode)
        return;

      _switching = true;
      recoverMode = true;
      switchAnimator.SetBool("SwitchToRecoverMode", true);
      title = _recoverModeTitle;
      recoverEmailInputField.text = loginEmailInputField.text;
    }
  }
}
