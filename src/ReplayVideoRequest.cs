/*
 * Builds the query string for a replay-video search. Callers set the public fields, directly or
 * through RequestWithAction, and then call QueryString. QueryString joins the filter, limit,
 * range, offset and sort parts with "&". FilterString writes JSON-like pairs inside
 * "filter={...}", including a created_at lower bound taken from the server or device date through
 * GameManager. A null result from any helper means that part is left out.
 */
using System;
using System.Text;

public class ReplayVideoRequest
{
	//game specific
	public int missionId = -1;
	/// <summary>
	/// Defaults to Normal, so a new request filters on contentType "normal"; only None drops the
	/// contentType filter.
	/// </summary>
	public SpecialContentType specialContentType = SpecialContentType.Normal;
	
	public RangeElement rangeElement;
	
	public SortElement sortElement = SortElement.CreatedAt;
	public SinceDateType sinceDateType = SinceDateType.None;
	
	/// <summary>
	/// SortString uses this for any sortElement other than None, CreatedAt, Views and Likes; when
	/// it is null, nothing is written before the ":" separator.
	/// </summary>
	public string customSortElement;
	
	
	/// <summary>
	/// Used by FilterString for Custom and any other unlisted SinceDateType; only its year, month
	/// and day are written.
	/// </summary>
	public DateTime customSinceDate;
	public bool sortAscending;
	/// <summary>
	/// Always written, so QueryString never returns an empty string.
	/// </summary>
	public int limit = 10;
	/// <summary>
	/// Written only when greater than zero.
	/// </summary>
	public int offset = 0;
	/// <summary>
	/// Raw fragment appended verbatim, after a comma, inside the filter braces.
	/// </summary>
	public string filters;
	
	/// <summary>
	/// Returns "field:direction", for example "likes_count:asc" for Likes with sortAscending set,
	/// or null for None so QueryString omits sort.
	/// </summary>
	public string SortString()
	{
		if (sortElement == SortElement.None) return null;

		var sb = new StringBuilder();
		if (sortElement == SortElement.CreatedAt)
			sb.Append("created_at");
		else if (sortElement == SortElement.Views)
			sb.Append("views");
		else if (sortElement == SortElement.Likes)
			sb.Append("likes_count");
		else if (customSortElement != null)
			sb.Append(customSortElement);
		
		sb.Append(":");
		
		if (sortAscending)
			sb.Append("asc");
		else
			sb.Append("desc");

		return sb.ToString();
	}
	
	
	/// <summary>
	/// None gives null, so QueryString adds no range parameter.
	/// </summary>
	public string RangeString()
	{
		if (rangeElement == RangeElement.Day)
			return "range=day";
		if (rangeElement == RangeElement.Week)
			return "range=week";
		return null;
	}
	
	/// <summary>
	/// Creates a request, lets the caller configure it in the action, and returns it, so a request
	/// can be built in one expression.
	/// </summary>
	public static ReplayVideoRequest RequestWithAction(Action<ReplayVideoRequest> action)
	{
		var r = new ReplayVideoRequest();
		action(r);
		return r;
	}
	
	public string FilterString()
	{
		var filtersSB = new StringBuilder();
		
		// Tracks whether a comma is needed before the next pair.
		bool atLeastOneFilterAdded = false;
		if (missionId >= 0)
		{
			filtersSB.Append("\"metadata.missionId\":\"");
			filtersSB.Append(missionId
                );
			filtersSB.Append("\"");
			atLeastOneFilterAdded = true;
		}

		if (specialContentType != SpecialContentType.None)
		{
			filtersSB.Append(atLeastOneFilterAdded ? "," : string.Empty);
			filtersSB.Append("\"metadata.contentType\":");
			if (specialContentType == SpecialContentType.Normal)
			{
				filtersSB.Append("\"normal\"");
			}
            else if (specialContentType == SpecialContentType.DeveloperWeekly)
			{
				filtersSB.Append("\"developerWeekly\"");
			}
			else if (specialContentType == SpecialContentType.BestReplays)
			{
				filtersSB.Append("\"bestReplays\"");
			}
			else //other
			{
				filtersSB.Append("\"other\"");
			}
			atLeastOneFilterAdded = true;
		}
		
		if (sinceDateType != SinceDateType.None)
		{
			filtersSB.Append(atLeastOneFilterAdded ? "," : string.Empty);
			// Uses only the date part, at midnight: server or device time when the time manager is
			// available, otherwise the local DateTime.Today.
			var now = SingletonBase<GameManager>.Instance.TimeManagerAvailable() ? SingletonBase<GameManager>.Instance.GetServerOrDeviceTime().Date : DateTime.Today;
			var since = DateTime.MinValue;
			if (sinceDateType == SinceDateType.Day)
			{
				since = now.AddDays(-1);
			}
			else if (sinceDateType == SinceDateType.Week)
			{
				since = now.AddDays(-7);
			}
			else if (sinceDateType == SinceDateType.Month)
			{
				since = now.AddDays(-30);
			}
			else
			{
				since = customSinceDate;
			}
			
			// Example: Day with today 1 January 2024 gives since 31 December 2023, written as
			// "created_at":{"gt":"2023-12-31T00:00:00.000Z"}.
			filtersSB.Append("\"created_at\":{\"gt\":\"");
			// Month and day are zero-padded: 5 March 2024 is written as "2024-03-05".
			filtersSB.Append(since.Year);
			filtersSB.Append("-");
			filtersSB.Append(since.Month.ToString("D2"));
			filtersSB.Append("-");
			filtersSB.Append(since.Day.ToString("D2"));
			// The midnight UTC suffix is a literal and does not depend on since's time or kind.
			filtersSB.Append("T00:00:00.000Z\"}");
			atLeastOneFilterAdded = true;
		}
		
		if (filters != null)
		{
			filtersSB.Append(atLeastOneFilterAdded ? "," : string.Empty);
			filtersSB.Append(filters);
			atLeastOneFilterAdded = true;
		}

		// No filter pairs at all gives null, so QueryString starts with limit.
		if (filtersSB.Length == 0) return null;
				
		var filterSB = new StringBuilder();
		// Example: missionId 3 with the default content type gives
		// filter={"metadata.missionId":"3","metadata.contentType":"normal"}.
		filterSB.Append("filter={");
		filterSB.Append(filtersSB.ToString());
		filterSB.Append("}");
		return filterSB.ToString();
	}
			
	/// <summary>
	/// With default fields this returns
	/// filter={"metadata.contentType":"normal"}&amp;limit=10&amp;sort=created_at:desc.
	/// </summary>
	public string QueryString()
	{
		var queryStringBuilder = new StringBuilder();
		var isFirst = true;
		var filter = FilterString();
		if(filter != null)
		{
			queryStringBuilder.Append(filter);
			isFirst = false;
		}
		queryStringBuilder.Append(isFirst ? string.Empty : "&");
		queryStringBuilder.Append("limit=");
		queryStringBuilder.Append(limit);
		// limit is always written, so every later part is preceded by "&".
		isFirst = false;
		var rangeString = RangeString();
		if (rangeString != null)
		{
			queryStringBuilder.Append(isFirst ? string.Empty : "&");
			queryStringBuilder.Append(rangeString);
		}
		if (offset > 0)
		{
			queryStringBuilder.Append(isFirst ? string.Empty : "&");
			queryStringBuilder.Append("offset=");
			queryStringBuilder.Append(offset);
		}
		var sortString = SortString();
		if (sortString != null)
		{
			queryStringBuilder.Append(isFirst ? string.Empty : "&");
			queryStringBuilder.Append("sort=");
			queryStringBuilder.Append(sortString);
		}
		return queryStringBuilder.ToString();
	}
	
	
	/// <summary>
	/// Day and Week map to "range=day" and "range=week"; None adds no range.
	/// </summary>
	public enum RangeElement
	{
		None,
		Day,
		Week
	}
	
	/// <summary>
	/// Day, Week and Month set the lower bound 1, 7 and 30 days before today; Custom uses
	/// customSinceDate.
	/// </summary>
	public enum SinceDateType
	{
		None,
		Day,
		Week,
		Month,
		Custom
	}
	
	/// <summary>
	/// Custom takes its field name from customSortElement.
	/// </summary>
	public enum SortElement
	{
		None,
		CreatedAt,
		Views,
		Likes,
		Custom
	}
	
	/// <summary>
	/// None omits the contentType filter; Other is written as "other".
	/// </summary>
	public enum SpecialContentType
	{
		None, //any
		Normal,
		BestReplays,
		DeveloperWeekly,
		Other
	}
}
