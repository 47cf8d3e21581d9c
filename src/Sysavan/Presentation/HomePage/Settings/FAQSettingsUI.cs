/*
 * Shows a three-level FAQ browser built from the serialized faqs array: topics, the questions of
 * one topic, and one answer. Start builds the topic list once. Pressing a topic switches to the
 * question list and rebuilds it from that topic's pairs, and pressing a question fills the answer
 * text and switches to the answer panel. CloseQuery walks back one level per call until the topic
 * list hands off to the base Page close.
 */
using Sysavan.Core;
using Sysavan.Core.Views;
using Sysavan.Presentation.Audios;
using Sysavan.Presentation.ServiceRunners;
using Sysavan.Services;
using TMPro;
using UnityEngine;

namespace Sysavan.Presentation.HomePage.Settings
{
    public class FAQSettingsUI : Page
    {
        #region ---- TopicList ----

        [Header("Topic ListView")]
        public FAQItemView topicItemViewPrefab;

        public Transform topicListViewContainer;
        public GameObject topicListViewPanel;
        private ListView<FAQModel, FAQItemView> _topicListView;

        #endregion ---- TopicList ----

        #region ---- QuestionList ----

        [Header("Question ListView")]
        public FAQItemView questionItemViewPrefab;

        public Transform questionListViewContainer;
        public GameObject questionListViewPanel;
        private ListView<FAQModel.QuestionAnswerPair, FAQItemView> _questionListView;

        #endregion ---- QuestionList ----

        #region ---- Viewer ----

        [Header("Question Viewer")]
        public Transform questionViewer;

        public TextMeshProUGUI questionViewerText;

        #endregion ---- Viewer ----

        #region ---- FAQ ----

        [Header("FAQ Data Structure")]
        public FAQModel[] faqs;

        #endregion ---- FAQ

        #region ---- Page ----

        private PageType _activePage;

        /// <summary>
        /// A value equal to the current one does nothing; otherwise the panels are toggled so that
        /// at most one is visible.
        /// </summary>
        public PageType activePage
        {
            get => _activePage;
            set
            {
                if (value == _activePage)
                    return;
                _activePage = value;

                topicListViewPanel.gameObject.SetActive(value == PageType.TopicList);
                questionListViewPanel.gameObject.SetActive(value == PageType.QuestionList);
                questionViewer.gameObject.SetActive(value == PageType.Answer);

                switch (value)
                {
                    case PageType.TopicList:
                        break;

                    case PageType.QuestionList:
                        break;

                    case PageType.Answer:
                        break;
                }
            }
        }


        #endregion ---- Page ----

        private void Start()
        {
            // Built once from faqs when the component starts, so later changes to faqs are not
            // shown unless the list is rebuilt.
            _topicListView = new ListView<FAQModel, FAQItemView>(
                items: faqs,
                renderItem: (item, view) =>
                {
                    view = view ?? Instantiate(topicItemViewPrefab, topicListViewContainer);
                    view.Set(item.topic);
                    return view;
                },
                disposeItem: (item, view) => { Destroy(view.gameObject); },
                onPress: (item) =>
                {
                    AudioPlayer.instance.Play("AudioClick");

                    // The panel is switched before the rebuild, so the question list panel is
                    // already visible when its items are refreshed.
                    activePage = PageType.QuestionList;
                    UpdateQuestionList(item.items);
                });

            _topicListView.Refresh();

            activePage = PageType.TopicList;
        }

        private void UpdateQuestionList(FAQModel.QuestionAnswerPair[] questionAnswerPairs)
        {
            // The previous topic's list view is cleared before the field is replaced, because
            // nothing here refers to it afterwards.
            if (_questionListView != null)
            {
                _questionListView.Clear();
            }

            _questionListView = new ListView<FAQModel.QuestionAnswerPair, FAQItemView>(
                items: questionAnswerPairs,
                renderItem: (item, view) =>
                {
                    view = view ?? Instantiate(questionItemViewPrefab, questionListViewContainer);
                    view.Set(item.question);
                    return view;
                },
                disposeItem: (item, view) => { Destroy(view.gameObject); },
                onPress: item =>
                {
                    AudioPlayer.instance.Play("AudioClick");
                    ViewQuestion(item);
                });

            _questionListView.Refresh();
        }

        private void ViewQuestion(FAQModel.QuestionAnswerPair question)
        {
            // The answer text is set before the panel switch, so the answer panel never appears
            // with a stale answer.
            questionViewerText.text = question.answer;

            activePage = PageType.Answer;
        }

        public override void OnOpen(bool initial)
        {
            if (initial)
                gameObject.SetActive(true);
            else
                Close();
        }

        /// <summary>
        /// Answer steps back to QuestionList, which still holds the last topic's questions, and
        /// QuestionList steps back to TopicList.
        /// </summary>
        protected override void CloseQuery()
        {
            switch (activePage)
            {
                case PageType.TopicList:
                    base.CloseQuery();
                    break;

                case PageType.QuestionList:
                    activePage = PageType.TopicList;
                    break;

                case PageType.Answer:
                    activePage = PageType.QuestionList;
                    break;
            }
        }

        protected override void OnClose()
        {
            gameObject.SetActive(false);
            base.OnClose();
        }

        #region ---- Classes ----

        /// <summary>
        /// Serializable structs so topics, questions and answers can be authored on the component;
        /// Multiline gives each answer a multi-line text box in the inspector.
        /// </summary>
        [System.Serializable]
        public struct FAQModel
        {
            public string topic;
            public QuestionAnswerPair[] items;

            [System.Serializable]
            public struct QuestionAnswerPair
            {
                public string question;
                [Multiline] public string answer;
            }
        }

        #endregion ---- Classes ----

        #region ---- Enums ----

        public enum PageType
        {
            None,
            TopicList,
            QuestionList,
            Answer
        }

        #endregion ---- Enums ----
    }
}
