/*
 * Drives a leaderboard panel that switches between personal scores from the saved settings and
 * paged global scores fetched by a coroutine. Rows are instantiated once from a prefab and then
 * repainted in place: ClearScores blanks them while a request is pending, and SetHighScores fills
 * them when results are supplied. One _coroutine slot tracks the request in flight. PostScore and
 * FillScoresGlobal set it, and SetHighScores, SetInitialScores and the failure paths clear it.
 * Scores or a failure handed over through SetInitialScores or SetInitialFailure are parked in the
 * _initial fields until a FillScoresGlobal call consumes them.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreUI : MonoBehaviour
{
    [Header("Scroll")]
    public GameObject scrollFrame;
    public ButtonUI scrollUp;
    public ButtonUI scrollDown;

    [Header("Rows")]
    public GameObject loadingSpinner;
    public GameObject loadingFailed;
    public GameObject rowPrefab;
    public Transform rowRoot;
    public TextMeshProUGUI rowTitle;
    /// <summary>
    /// Number of rows built. SetHighScores writes row i for each score, so a scores array must not
    /// be longer than this.
    /// </summary>
    public int rowCount;
    /// <summary>
    /// Vertical spacing between rows: row i sits at y = -rowHeight * i, so a height of 40 puts row
    /// 3 at -120.
    /// </summary>
    public float rowHeight;

    [Header("Colors")]
    public Color rowOdd;
    public Color rowEven;
    public Color rowCurrent;
    public Color scoreTop;
    public Color scoreCurrent;
    public Color scoreNormal;
    public Color scoreEmpty;

    [Header("Buttons")]
    public ButtonUI buttonPersonal;
    public ButtonUI buttonGlobal;

    ScoreRowUI[] _scoreRows;
    Settings _settings;
    Coroutine _coroutine;
    /// <summary>
    /// Zero-based page shown in the global view. Its first rank is page * Scoreboard.PageSize + 1.
    /// </summary>
    int _globalPage;

    HighScore[] _initialScores;
    /// <summary>
    /// A value of -1 means no scores are parked. Awake sets this, and so does every path that
    /// consumes parked scores.
    /// </summary>
    int _initialPage;
    bool _initialFailure;

    /// <summary>
    /// Replaces the tracked request, stopping any earlier coroutine so that only one stays tracked.
    /// While the slot is set, FillScoresGlobal shows the spinner instead of starting another fetch.
    /// </summary>
    public void PostScore(Coroutine coroutine)
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }

        _coroutine = coroutine;
    }

    public void ScrollGlobalUp()
    {
        // Page 0 is the first page, so scrolling up stops there.
        if (_globalPage == 0) return;

        // Both arrows are highlighted while the page loads. SetHighScores then highlights scrollUp
        // only on page 0 and scrollDown only on a short page.
        scrollUp.SetHighlighted(true);
        scrollDown.SetHighlighted(true);
        FillScoresGlobal(--_globalPage);
    }

    public void ScrollGlobalDown()
    {
        scrollUp.SetHighlighted(true);
        scrollDown.SetHighlighted(true);
        FillScoresGlobal(++_globalPage);
    }

    /// <summary>
    /// Parks delivered scores and clears the request slot. If the spinner is up, the global view is
    /// already waiting, and passing -1 makes FillScoresGlobal show the parked page at once.
    /// </summary>
    public void SetInitialScores(HighScore[] scores, int page)
    {
        _initialScores = scores;
        _initialPage = page;
        _coroutine = null;
        if (loadingSpinner.activeInHierarchy)
        {
            FillScoresGlobal(-1);
        }
    }

    public void SetInitialFailure()
    {
        // The flag is consumed by the next FillScoresGlobal, which shows the failure once and then
        // clears it; a global view already waiting on the spinner shows it now instead.
        _initialFailure = true;
        _coroutine = null;
        if (loadingSpinner.activeInHierarchy)
        {
            FailedScoresGlobal();
            _initialFailure = false;
        }
    }

    /// <summary>
    /// Shows the global tab in its failed state: rows blanked, spinner hidden, failure marker shown
    /// and the request slot cleared.
    /// </summary>
    public void FailedScoresGlobal()
    {
        ClearScores();

        buttonPersonal.SetHighlighted(false);
        buttonGlobal.SetHighlighted(true);

        scrollFrame.SetActive(true);
        scrollUp.SetHighlighted(true);
        scrollDown.SetHighlighted(true);

        loadingSpinner.SetActive(false);
        loadingFailed.SetActive(true);

        _coroutine = null;
    }

    /// <summary>
    /// A highlight of -1 marks no row, which lets the top three local rows take the scoreTop style.
    /// Offset 0 makes ranks start at 1.
    /// </summary>
    public void FillScoresLocal(int highlight = -1)
    {
        buttonPersonal.SetHighlighted(true);
        buttonGlobal.SetHighlighted(false);

        scrollFrame.SetActive(false);

        SetHighScores(_settings.HighScores, highlight, 0, true);
    }

    /// <summary>
    /// The checks run in order: a pending request, then a parked failure, then parked scores for a
    /// negative page, and otherwise a new fetch. For example, page -1 with _initialPage 2 shows the
    /// parked scores ranked from 2 * PageSize + 1 without starting a coroutine.
    /// </summary>
    public void FillScoresGlobal(int page)
    {
        ClearScores();

        buttonPersonal.SetHighlighted(false);
        buttonGlobal.SetHighlighted(true);

        scrollFrame.SetActive(true);
        scrollUp.SetHighlighted(true);
        scrollDown.SetHighlighted(true);

        // No second request starts while one is in flight. The spinner stays up until that
        // request's slot is cleared.
        if (_coroutine != null)
        {
            loadingSpinner.SetActive(true);
            return;
        }
        else if(_initialFailure)
        {
            loadingFailed.SetActive(true);
            _initialFailure = false;
            return;
        }
        else if (page < 0)
        {
            if (_initialPage >= 0)
            {
                _globalPage = _initialPage;
                SetHighScores(_initialScores, -1, _initialPage * Scoreboard.PageSize, false);
                _initialPage = -1;
                _initialScores = null;
                return;
            }
            else
            {
                // A negative page with nothing parked falls back to the first page.
                _globalPage = 0;
            }
        }
        else
        {
            _globalPage = page;
        }

        // Parked data is dropped here so it cannot later replace an explicitly requested page.
        _initialPage = -1;
        _initialScores = null;

        var account = Platform.CurrentAccount();
        // The slot is set before the spinner shows, so a repeat call during the fetch takes the
        // early return above.
        _coroutine = StartCoroutine(Scoreboard.GetScores(this, _globalPage, account.ID));
        loadingSpinner.SetActive(true);
    }

    /// <summary>
    /// highlight is a row index or -1. offset is added to each row's rank. local selects the date
    /// column and personal tab, and otherwise the name column and global tab.
    /// </summary>
    public void SetHighScores(HighScore[] scores, int highlight, int offset, bool local)
    {
        // Rows are built lazily on first use.
        ConstructRows();
        loadingSpinner.SetActive(false);
        loadingFailed.SetActive(false);

        if (rowTitle != null)
        {
            rowTitle.text = local ? "Date" : "Display Name";
        }

        // Only global results come from the tracked request, so only they clear the slot.
        if (!local)
        {
            _coroutine = null;
        }

        buttonPersonal.SetHighlighted(local);
        buttonGlobal.SetHighlighted(!local);

        if (!local)
        {
            scrollFrame.SetActive(true);
            scrollUp.SetHighlighted(_globalPage == 0);
            // A page shorter than PageSize means no later page is implied. With PageSize 10 and 7
            // scores, scrollDown is highlighted.
            scrollDown.SetHighlighted(scores.Length < Scoreboard.PageSize);
        }

        // Only rows 0 to scores.Length - 1 are written. Later rows keep whatever ClearScores or an
        // earlier fill left in them.
        for (int i = 0; i < scores.Length; i++)
        {
            HighScore score = scores[i];

            if (i % 2 == 0)
            {
                _scoreRows[i].background.color = rowEven;
            }
            else
            {
                _scoreRows[i].background.color = rowOdd;
            }

            // A time of 0 marks an empty slot, which is drawn with placeholders and no rank.
            if (score.time == 0)
            {
                _scoreRows[i].rank.text = "--";
                _scoreRows[i].rank.color = scoreEmpty;
                _scoreRows[i].rank.fontStyle = FontStyles.Normal;

                _scoreRows[i].heading.text = "--";
                _scoreRows[i].heading.color = scoreEmpty;
                _scoreRows[i].heading.fontStyle = FontStyles.Normal;

                _scoreRows[i].score.text = "--";
                _scoreRows[i].score.color = scoreEmpty;
                _scoreRows[i].score.fontStyle = FontStyles.Normal;
            }
            else
            {
                // Row 2 on page 1 with PageSize 10 (offset 10) gets rank 2 + 10 + 1 = 13.
                _scoreRows[i].rank.text = string.Format("{0}", i + offset + 1);
                _scoreRows[i].score.text = string.Format("{0}", score.score);
                if (local)
                {
                    // time holds Unix seconds. It is shown in the device's local time zone as
                    // abbreviated month, day and four-digit year.
                    DateTimeOffset date = DateTimeOffset.FromUnixTimeSeconds(score.time);
                    DateTime localDate = date.LocalDateTime;
                    _scoreRows[i].heading.text = string.Format("{0:MMM d, yyyy}", localDate);
                }
                else
                {
                    _scoreRows[i].heading.text = score.name;
                }

                // && binds tighter than ||, so a row is the current one if it matches highlight,
                // or if it is a global row flagged self.
                if (i == highlight || !local && score.self)
                {
                    _scoreRows[i].background.color = rowCurrent;
                    _scoreRows[i].rank.fontStyle = FontStyles.Bold;
                    _scoreRows[i].heading.fontStyle = FontStyles.Bold;
                    _scoreRows[i].score.fontStyle = FontStyles.Bold;
                    _scoreRows[i].rank.color = scoreCurrent;
                    _scoreRows[i].heading.color = scoreCurrent;
                    _scoreRows[i].score.color = scoreCurrent;
                }
                else if (highlight == -1 && i < 3 && local)
                {
                    _scoreRows[i].rank.fontStyle = FontStyles.Bold;
                    _scoreRows[i].heading.fontStyle = FontStyles.Bold;
                    _scoreRows[i].score.fontStyle = FontStyles.Bold;
                    _scoreRows[i].rank.color = scoreTop;
                    _scoreRows[i].heading.color = scoreTop;
                    _scoreRows[i].score.color = scoreTop;
                }
                else
                {
                    _scoreRows[i].rank.fontStyle = FontStyles.Normal;
                    _scoreRows[i].rank.color = scoreNormal;
                    _scoreRows[i].heading.fontStyle = FontStyles.Normal;
                    _scoreRows[i].heading.color = scoreNormal;
                    _scoreRows[i].score.fontStyle = FontStyles.Normal;
                    _scoreRows[i].score.color = scoreNormal;
                }
            }
        }
    }

    /// <summary>
    /// Resets every row to the placeholder look, building the rows first if no view has yet.
    /// </summary>
    void ClearScores()
    {
        ConstructRows();
        for (int i = 0; i < _scoreRows.Length; i++)
        {
            if (i % 2 == 0)
            {
                _scoreRows[i].background.color = rowEven;
            }
            else
            {
                _scoreRows[i].background.color = rowOdd;
            }

            _scoreRows[i].rank.text = "--";
            _scoreRows[i].rank.color = scoreEmpty;
            _scoreRows[i].rank.fontStyle = FontStyles.Normal;

            _scoreRows[i].heading.text = "--";
            _scoreRows[i].heading.color = scoreEmpty;
            _scoreRows[i].heading.fontStyle = FontStyles.Normal;

            _scoreRows[i].score.text = "--";
            _scoreRows[i].score.color = scoreEmpty;
            _scoreRows[i].score.fontStyle = FontStyles.Normal;
        }
    }

    /// <summary>
    /// Builds the rows only once, and later calls return at once. Rows are placed by
    /// anchoredPosition under rowRoot.
    /// </summary>
    void ConstructRows()
    {
        if (_scoreRows != null) return;

        Vector2 position = Vector2.zero;
        _scoreRows = new ScoreRowUI[rowCount];
        for (int i = 0; i < rowCount; i++)
        {
            GameObject row = Instantiate(rowPrefab);
            row.transform.SetParent(rowRoot);
            _scoreRows[i] = row.GetComponent<ScoreRowUI>();

            if (i % 2 == 0)
            {
                _scoreRows[i].background.color = rowEven;
            }
            else
            {
                _scoreRows[i].background.color = rowOdd;
            }

            position.y = -rowHeight * i;
            _scoreRows[i].rectTransform.anchoredPosition = position;
            // SetParent keeps the world transform by default, which can leave a changed local
            // scale, so the scale is reset to one.
            _scoreRows[i].rectTransform.localScale = Vector3.one;
        }
    }

    void Awake()
    {
        _coroutine = null;
        _settings = Settings.Instance;
        // -1 means no parked scores yet.
        _initialPage = -1;
        _initialScores = null;
        _initialFailure = false;
    }
}
