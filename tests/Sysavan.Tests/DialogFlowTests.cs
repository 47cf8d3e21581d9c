/*
 * Checks a RetryOrQuit prompt from ServiceRunner. A bare MessageBox prefab is registered as the
 * resource the runner loads. The test checks that the box shows Yes and No but not OK, that Yes
 * ends in the retry callback and closes the box, and that escaping a second prompt ends in the
 * quit callback.
 */
using Sysavan.Core.Dialogs;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services.Infrastructure;
using UnityEngine;
using Xunit;

namespace Sysavan.Tests
{
    [Collection("PersistentDataPath")]
    public class DialogFlowTests
    {
        [Fact]
        public void PromptWithRetryOrQuitGivesRetryAndQuitThroughTheMessageBox()
        {
            // Clears engine state left by earlier tests, so the only dialogs present are the ones
            // created here.
            EngineHost.Reset();
            var prefab = EngineHost.MakeAsset(new GameObject("MessageBox"));
            prefab.AddComponent<MessageBox>();
            EngineHost.RegisterResource("Dialogs/MessageBox", prefab);
            var runner = new GameObject("ServiceRunner").AddComponent<ServiceRunner>();
            int retries = 0, quits = 0;

            // An unreachable-internet response yields its message followed by a retry question.
            var retry = runner.Prompt(new ServiceResponse().MarkAsUnreachableInternet(), RetryMode.RetryOrQuit);
            retry.onRetry = () => retries++;
            retry.onQuit = () => quits++;
            var box = retry.messageBox;
            Assert.Equal("ارتباط با اینترنت نداری\nتلاش مجدد؟", box.messageText.text);
            Assert.True(box.yesButton.gameObject.activeSelf && box.noButton.gameObject.activeSelf);
            Assert.False(box.okButton.gameObject.activeSelf);
            box.yesButton.onClick.Invoke();
            // The callback is not called inside Invoke, so the test runs frames until it has been
            // called.
            Assert.True(EngineHost.RunUntil(() => retries == 1));
            Assert.Equal((ButtonType.Retry, 0), (retry.selectedButton, quits));
            // One frame later the box has been destroyed, and Unity's object equality then makes
            // it compare as false.
            EngineHost.Frame();
            Assert.False(box);

            var quit = runner.Prompt("ارتباط با سرور ممکن نیست", RetryMode.RetryOrQuit);
            quit.onRetry = () => retries++;
            quit.onQuit = () => quits++;
            // Escape on the open prompt counts as Quit; the second escape finds no dialog left and
            // returns false.
            Assert.True(DialogBoxManager.current.EscapeCurrentDialogBox());
            Assert.True(EngineHost.RunUntil(() => quits == 1));
            Assert.Equal((ButtonType.Quit, 1), (quit.selectedButton, retries));
            Assert.False(DialogBoxManager.current.EscapeCurrentDialogBox());
        }
    }
}
