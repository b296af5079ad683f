using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PolicePatrol2.UI
{
    /// <summary>
    /// The quiz page, opened over the map on a step of a quiz game (back is off meanwhile). Each quiz
    /// game has its bank of questions here, found by the game's name; step n asks the bank's
    /// questions n * questionsPerStep onward, in order (wrapping round), each against the clock. All
    /// answered right passes the step, and passing the next step to play (levelNow) opens the one
    /// after; a wrong answer or the clock running out fails it.
    /// </summary>
    public class QuizGameController : MonoBehaviourUI<QuizGameController>
    {
        [System.Serializable]
        public class QuestionClass
        {
            [TextArea]
            public string question;
            public string[] answers;
            /// <summary>
            /// Index in answers of the right one.
            /// </summary>
            public int correctAnswer;
        }

        [System.Serializable]
        public class QuestionBankClass
        {
            /// <summary>
            /// The quiz game's name (DatabaseManager.QuizClass.GameClass.name).
            /// </summary>
            public string gameName;
            public QuestionClass[] questions;
        }

        [SerializeField]
        private QuestionBankClass[] banks;

        [SerializeField]
        private int questionsPerStep = 5;

        /// <summary>
        /// Seconds (real time) for each question.
        /// </summary>
        [SerializeField]
        private float timePerQuestion = 20;

        /// <summary>
        /// Seconds a right answer shows before the next question.
        /// </summary>
        [SerializeField]
        private float answerShowTime = 1;

        [SerializeField]
        private Text questionTxt;

        [SerializeField]
        private Button[] answerBtns;

        [SerializeField]
        private Text timerTxt;

        [SerializeField]
        private string winMessage;

        [SerializeField]
        private string loseMessage;

        private DatabaseManager.QuizClass.GameClass game;
        private int step;
        private QuestionClass[] bank;
        private int asked;
        private float timer;
        private bool answering;

        protected override void Awake()
        {
            base.Awake();
            for (int i = 0; i < answerBtns.Length; i++)
            {
                int index = i;
                answerBtns[i].onClick.AddListener(() => Answer(index));
            }
        }

        public void Show(DatabaseManager.QuizClass.GameClass game, int index)
        {
            this.game = game;
            step = index;
            bank = null;
            for (int i = 0; i < banks.Length; i++)
            {
                if (banks[i].gameName == game.name)
                {
                    bank = banks[i].questions;
                }
            }
            asked = 0;
            Show();
            if (bank == null || bank.Length == 0)
            {
                Finish(false);
                return;
            }
            ShowQuestion();
        }

        private QuestionClass Current
        {
            get { return bank[(step * questionsPerStep + asked) % bank.Length]; }
        }

        private void ShowQuestion()
        {
            QuestionClass question = Current;
            questionTxt.text = question.question;
            for (int i = 0; i < answerBtns.Length; i++)
            {
                answerBtns[i].gameObject.SetActive(i < question.answers.Length);
                Text label = answerBtns[i].GetComponentInChildren<Text>(true);
                if (label && i < question.answers.Length)
                {
                    label.text = question.answers[i];
                }
            }
            timer = timePerQuestion;
            answering = true;
            AudioManager.Instance.SFX.Quiz.timer.PlayLoop();
        }

        private void Update()
        {
            if (!answering)
            {
                return;
            }
            timer -= Time.unscaledDeltaTime;
            timerTxt.text = Mathf.CeilToInt(Mathf.Max(timer, 0)).ToString();
            if (timer <= 0)
            {
                Finish(false);
            }
        }

        private void Answer(int index)
        {
            if (!answering)
            {
                return;
            }
            answering = false;
            AudioManager.Instance.SFX.Quiz.timer.Stop();
            if (index != Current.correctAnswer)
            {
                AudioManager.Instance.SFX.Quiz.wrongAnswer.PlayOneShot();
                Finish(false);
                return;
            }
            AudioManager.Instance.SFX.Quiz.correctAnswer.PlayOneShot();
            StartCoroutine(NextQuestion());
        }

        private IEnumerator NextQuestion()
        {
            yield return new WaitForSecondsRealtime(answerShowTime);
            asked++;
            if (asked < questionsPerStep)
            {
                ShowQuestion();
            }
            else
            {
                Finish(true);
            }
        }

        private void Finish(bool win)
        {
            answering = false;
            AudioManager.Instance.SFX.Quiz.timer.Stop();
            if (win)
            {
                AudioManager.Instance.SFX.Quiz.win.PlayOneShot();
                if (step == game.levelNow)
                {
                    game.levelNow++;
                    game.Save();
                    PlayerPrefs.Save();
                }
            }
            PopUpController.Show(new MessageClass(win ? winMessage : loseMessage), Close);
        }

        private void Close()
        {
            Hide();
            BackEventManager.Instance.allowBack = true;
        }
    }
}
