/*
 * Fetches replay videos for the current daily challenge through the EveryplayVideoFetcher on the
 * same object and switches between a loading and a ready thumbnail. RequestQuery resets the view
 * to loading and sends a query. The fetcher's LoadComplete event, subscribed while the object is
 * enabled, sets videoLoaded and shows the uploader name. A new-marker and shine also appear when
 * the video id is not in the player's shownEveryplayVideos. Update then swaps the loading visuals
 * for the ready thumbnail on every frame while videoLoaded is true.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class MissionVideoQuery : MonoBehaviour
{
    public MonoBehaviour[] componentsToActivate;
    public GameObject playButton;
    public AnimationCurve viralityRatio;

    public GameObject loadingArrow;
    public GameObject thumbnailLoading;
    public GameObject thumbnailReady;
    private EveryplayVideoFetcher _fetcher;

    private bool scaleUp;

    public bool videoLoaded = false;

	public Text userName;

	public Text textNew;
	public GameObject shine;

    private void Start()
    {
        RequestQuery();
    }

    /// <summary>
    /// Requests up to 20 of this week's videos for today's challenge, most-liked first, and resets
    /// the display to loading until LoadComplete sets videoLoaded.
    /// </summary>
    public void RequestQuery()
    {
        if (_fetcher == null)
        {
            _fetcher = GetComponent<EveryplayVideoFetcher>();
        }

        ReplayVideoRequest videoRequest = new ReplayVideoRequest();
        videoRequest.sortElement = ReplayVideoRequest.SortElement.Likes;
        videoRequest.sortAscending = false;
        videoRequest.sinceDateType = ReplayVideoRequest.SinceDateType.Week;
        videoRequest.missionId = SingletonBase<GameManager>.Instance.PlayerData.dailySportsChallenge.id;
        videoRequest.limit = 20;

        _fetcher.FetchVideoWithFullQuery(videoRequest.QueryString());

        loadingArrow.SetActive(true);
        thumbnailLoading.SetActive(true);
        thumbnailReady.SetActive(false);
        videoLoaded = false;
    }

    /// <summary>
    /// Subscribes on every enable and unsubscribes on disable, so the handler stays attached only
    /// once while active. The name, new-marker and shine stay hidden until a load completes.
    /// </summary>
    private void OnEnable()
    {
        if (_fetcher == null)
        {
            _fetcher = GetComponent<EveryplayVideoFetcher>();
        }

        _fetcher.LoadComplete += LoadComplete;

        shine.SetActive(false);
        textNew.gameObject.SetActive(false);
        userName.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        if (_fetcher != null)
        {
            _fetcher.LoadComplete -= LoadComplete;
        }
    }

	private void Update()
	{
		if (videoLoaded)
		{
			loadingArrow.SetActive(false);
			thumbnailLoading.SetActive(false);
			thumbnailReady.SetActive(true);
		}
	}

    /// <summary>
    /// Returns early on null. Otherwise it sorts by likes with no win or fail filter.
    /// </summary>
    public void GetVideoForMission(Serializer.DailySportsChallenge challenge)
    {
        if (challenge == null)
        {
            return;
        }

        bool recent = false;
        bool likes = true;

        GetVideoForMission(challenge.id, false, recent, likes);
    }

    // - 1 => fail only, 0 => no restriction, 1 => win only
    public void GetVideoForMission(int missionId, bool kothMission, bool recent = true, bool likes = false, int requireCompleted = 0)
    {
        // Values below -1 fall back to a filter chosen by kothMission.
        if(requireCompleted < -1)
        {
            // Example: -2 with kothMission true becomes 1, so only wins; with false it becomes 0,
            // so no filter.
            requireCompleted = kothMission ? 1 : 0;
        }

        // Example: missionId 42 with requireCompleted 1 builds
        // filter={"metadata.missionId":42,"metadata.missionCompleted":"true"}.
        StringBuilder filter = new StringBuilder();
        filter.Append("filter={");
        filter.Append("\"metadata.missionId\":");
        filter.Append(missionId);
        if (requireCompleted == 1)
        {
            filter.Append(",\"metadata.missionCompleted\":\"true\"");
        }
        else if(requireCompleted == -1)
        {
            filter.Append(",\"metadata.missionCompleted\":\"false\"");
        }
        filter.Append("}");

        string query = filter.ToString();

        // recent takes priority over likes; with both false, results are sorted by views.
        string sortBy = recent ? "created_at:desc" : likes ? "likes_count:desc" : "views:desc";

        _fetcher.FetchVideoWithQuery(query, 20, 0, sortBy);
    }

    private void LoadComplete(EveryplayVideoFetcher fetcher)
    {
        videoLoaded = true;

		userName.gameObject.SetActive(true);
		userName.text = _fetcher.Username;

        if (!SingletonBase<GameManager>.Instance.PlayerData.shownEveryplayVideos.Contains(_fetcher.VideoId))
        {
            textNew.gameObject.SetActive(true);
            shine.SetActive(true);
        }
    }
}
