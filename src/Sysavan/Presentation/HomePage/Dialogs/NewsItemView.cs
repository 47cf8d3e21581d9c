/*
 * Fills one news entry with its title, its description and an elapsed-time string from
 * DateTimeUtils, then downloads the entry's image in a coroutine while an InfiniteProgressBar is
 * active.
 */
using System.Collections;
using System;
using Sysavan.Core.Dialogs;
using Sysavan.Services.Infrastructure;
using Sysavan.Services.Models.News;
using Sysavan.WebApi.Infrastructure;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zenject;

namespace Sysavan.Presentation.HomePage.Dialogs
{
    public class NewsItemView : MonoBehaviour
    {
        public TextMeshProUGUI Description;
        public TextMeshProUGUI ModifiedDate;
        public InfiniteProgressBar ProgressBar;
        public RawImage Texture;
        public TextMeshProUGUI Title;
        NewsServiceOutput _contents = new NewsServiceOutput();
        ServerSettings _serverSettings;

        /// <summary>
        /// Must be called after injection, because the coroutine reads _serverSettings before its
        /// first yield. StartCoroutine also needs the GameObject to be active.
        /// </summary>
        public void ShowDetails(NewsServiceOutput contents)
        {
            _contents = contents;
            Title.text = contents.title;
            Description.text = _contents.description;
            ModifiedDate.text = GetElapsedTime(contents.modifiedDate);
            StartCoroutine(DownloadTexture());
        }

        protected string GetElapsedTime(DateTime sinceWhen)
        {
           // Elapsed time is measured from sinceWhen to ServerTime.now.
           return DateTimeUtils.ToPersianElapsedTimeString(sinceWhen, ServerTime.now);
        }
        IEnumerator DownloadTexture()
        {
            ProgressBar.activated = true;

            // The URL is built by plain string concatenation, so imageUrl must supply any
            // separator that hostAddress lacks.
            var request = UnityWebRequest.Get(_serverSettings.hostAddress + _contents.imageUrl);
            request.downloadHandler = new DownloadHandlerTexture();

            yield return request.SendWebRequest();

            ProgressBar.activated = false;

            var textureHandler = request.downloadHandler as DownloadHandlerTexture;

            if (textureHandler.isDone)
            {
                // The texture, and a white tint that leaves its colours unchanged, are applied
                // only when the handler reports done.
                Texture.color = Color.white;
                Texture.texture = textureHandler.texture;
            }
        }

        [Inject]
        void InjectService(ServerSettings serverSettings)
        {
            _serverSettings = serverSettings;
        }
    }
}
