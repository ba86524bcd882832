/*
 * Fetches one video from an Everyplay search for this game, shows its preview thumbnail, and opens
 * the video when the button is pressed. FetchVideoWithQuery or FetchVideoWithFullQuery builds the
 * search URL and starts VideoFetch, which downloads the response text and starts _thread, whose
 * AsyncCall runs HandleJson. HandleJson picks a random result, stores its fields and sets
 * _parseState to 1. Update sees that flag, sets it to 2 and starts ThumbFetch, which downloads the
 * texture, applies it to any RawImage and raises LoadComplete. Start creates _thread, so it must
 * run before any fetch.
 */
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EveryplayVideoFetcher : MonoBehaviour
{
    public delegate void LoadCompleteEvent(EveryplayVideoFetcher fetcher);
    /// <summary>
    /// ThumbFetch invokes this event directly, so at least one handler must be attached before a
    /// thumbnail finishes loading.
    /// </summary>
    public event LoadCompleteEvent LoadComplete;

    private ThreadObject _thread;
    private string _json;
    private string _thumbURL;
    private string _videoId;
    private Texture2D _texture;
    private JSONNode _node;
    private string _query;
    private string _title;
    private string _username;
    private string _userId;
    /// <summary>
    /// Added to every search URL, so results come only from this game.
    /// </summary>
    private string gameId = "30432";

    public string testQuery;

    public GameObject TutorialBubble;

    public string Topic { get { return this._title; } }
    public string Username { get { return this._username; } }
    public string UserId { get { return this._userId; } }
    public string VideoId { get { return this._videoId; } }
    public Texture2D Texture { get { return this._texture; } }

    int callIndex = 0;

    /// <summary>
    /// 0 means nothing is parsed, 1 means HandleJson has filled the fields, and 2 means ThumbFetch
    /// has started. It is volatile so that Update reads the value HandleJson writes.
    /// </summary>
    volatile int _parseState = 0;

    void Start()
    {
        // Range(0, 4) returns an int from 0 to 3, so past phase 3 and with no replay watched, the
        // bubble shows one time in four.
        if(SingletonBase<GameManager>.Instance.PlayerData.gamePhase > 3 && !SingletonBase<GameManager>.Instance.PlayerData.hasWatchedReplay && UnityEngine.Random.Range(0, 4) == 3)
        {
            TutorialBubble.SetActive(true);
        }

        // Created even when the object is deactivated below, so a later fetch can still start the
        // thread.
        _thread = new ThreadObject();
        _thread.AsyncCall += HandleJson;

        if(SingletonBase<GameManager>.Instance.PlayerData.waitingForNewLevel)
        {
            gameObject.SetActive(false);
        }
    }

    public void FetchVideoWithQuery(string query, int limit = 10, int offset = 0, string sort = "created_at:desc")
    {
        // For example, query "title:eq:abc" with the defaults gives
        // ...&title:eq:abc&limit=10&offset=0&sort=created_at:desc. Quotes, braces and spaces are
        // encoded later in VideoFetch.
        this._query = "https://api.everyplay.com/" +
               "search" +                                // Search endpoint
               "?type=video" +                           // Query videos
               "&game_id=" + this.gameId +               // Limit results to game_id
               "&" + query +                             // The specific query (for example title:set title:eq:asdf)
               "&limit=" + limit +                       // Limit results
               "&offset=" + offset +                     // Pagination offset
               "&sort=" + sort;                          // Ordering of results. Can be eg. created_at:asc or created_at:rand

        // Start querying
        StartCoroutine(this.VideoFetch());
    }
    
    /// <summary>
    /// Nothing after the query is added: no limit, offset or sort. The caller's query must carry
    /// these if they are wanted.
    /// </summary>
    public void FetchVideoWithFullQuery(string query)
    {
        this._query = "https://api.everyplay.com/" +
               "search";
        this._query += "?type=video";
        this._query += "&game_id=" + this.gameId;
        this._query += "&" + query;

        // Start querying
        StartCoroutine(this.VideoFetch());
    }

    void Update()
    {
        // The state is set to 2 before the coroutine starts, so each parse leads to only one
        // thumbnail download.
        if(this._parseState == 1)
        {
            this._parseState = 2;
            StartCoroutine(this.ThumbFetch());
        }
    }

    void OnDestroy()
    {
        if (_thread != null)
            _thread.Abort();
    }

    /// <summary>
    /// Only four characters are escaped. For example, {"a b"} becomes %7B%22a%20b%22%7D.
    /// </summary>
    IEnumerator VideoFetch()
    {
        // Build the REST query
        this._query = this._query
                    .Replace("\"", "%22")
                    .Replace("{", "%7B")
                    .Replace("}", "%7D")
                    .Replace(" ", "%20");

        // Start querying
        WWW www = new WWW(this._query);

        // Wait for response
        yield return www;

        // Inform result
        this._json = www.text;

        // Stops any earlier parse still running before the new response is handed to the thread.
        if(this._thread != null)
            this._thread.Abort();

        _thread.Start();
    }

    IEnumerator ThumbFetch()
    {
        // The URL is null until HandleJson has parsed a result.
        if (this._thumbURL == null)
            yield break;

        WWW www = new WWW(this._thumbURL);

        yield return www;

        this._texture = www.texture;

        RawImage image = this.GetComponent<RawImage>();
        if (image != null)
            image.texture = this._texture;

        this.LoadComplete(this);   
    }

    void HandleJson()
    {
        // Returns when no response has arrived yet.
        if(this._json == null)
            return;

        // Parse the data
        JSONNode jsonData = JSON.Parse(this._json);

        // An empty or unparsable response leaves the earlier fields and _parseState unchanged.
        if (jsonData != null && jsonData.Count > 0)
        {
            System.Random rnd = new System.Random();
            // Next excludes its upper bound. With 5 results the index is 0 to 3, and with 1 result
            // it is 0.
            this._node = jsonData[rnd.Next(0, jsonData.Count - 1)];
            
            this._thumbURL = (string)this._node["preview_thumbnail"];
            this._videoId = (string)this._node["id"];
            this._title = (string)this._node["title"];

            JSONNode userNode = this._node["user"];
            // When there is no user node, both user fields are set to empty strings instead of
            // keeping old values.
            if (userNode != null)
            {
                this._username = (string)userNode["username"];
                this._userId = (string)userNode["id"];
            }
            else
                this._username = this._userId = string.Empty;   
           
            // Set last, so Update starts the thumbnail only after every field above is written.
            this._parseState = 1;
        }
    }

    public void ButtonSelected()
    {
        // There is nothing to play until a parse has set the id.
        if (this._videoId == null)
            return;

        string url = "https://api.everyplay.com/videos/" + this._videoId;

        
        // Set watched
        SingletonBase<GameManager>.Instance.PlayerData.hasWatchedReplay = true;

        if(TutorialBubble.activeSelf)
        {
            TutorialBubble.SetActive(false);
        }

        // SaveGame runs after both the watched flag and the video id are recorded, so both are
        // saved together.
        SingletonBase<GameManager>.Instance.PlayerData.shownEveryplayVideos.Add(this._videoId);
        SingletonBase<GameManager>.Instance.SaveGame();

        Everyplay.PlayVideoWithURL(url);
    }
}
