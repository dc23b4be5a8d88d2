/*
 * Talks to a score web service through UnityWebRequest coroutines and reports the outcome to a
 * ScoreUI. Posts and resets carry an uppercase-hex SHA-256 checksum of their dot-joined fields
 * followed by _ScoreSecret, so the body and the checksum must be built from the same values.
 * Callers must run these enumerators as coroutines, since each one yields until its request
 * finishes.
 */
using System;
using System.Collections;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// JsonUtility maps the response's scores and page keys onto these public fields, and any missing
/// key keeps its default value.
/// </summary>
[Serializable]
public struct ScoreQueryResponse
{
	public HighScore[] scores;
	public int page;

	public static ScoreQueryResponse FromJSON(string json)
	{
		return JsonUtility.FromJson<ScoreQueryResponse>(json);
	}
}

public class Scoreboard
{
	/// <summary>
	/// Rows per page; GetScores offsets ranks by page * PageSize, so page 2 starts at rank 20.
	/// </summary>
	public static int PageSize = 10;
	
	// Encoding helpers
	private static string _ContentType = "application/json";
	
	// Server endpoints
	private static string _ScoreGET = "https://www.scores.example/api/v1/scores/{0}/{1}";
	private static string _ScorePOST = "https://www.scores.example/api/v1/record";
	private static string _ScoreRESET = "https://www.scores.example/api/v1/reset";
	
	private static string _ScoreSecret = "SCORE_SECRET_PLACEHOLDER";

	// API wrappers
	
	[Serializable]
	private struct JsonScoreSubmit
	{
		/// <summary>
		/// These field names become the JSON keys of the request body.
		/// </summary>
		public string id;
		public string name;
		public int score;
		public string checksum;
	}
	
	[Serializable]
	private struct JsonScoreReset
	{
		public string id;
		public string checksum;
	}

	public static IEnumerator PostScore(ScoreUI ui, string id, HighScore score)
	{
		// Generate checksum encoded with our secret
		string key = string.Format("{0}.{1}.{2}.{3}", id, score.name, score.score, _ScoreSecret);

		// Calculate our checksum using SHA256 hash
		StringBuilder Sb = new StringBuilder();
		// Each of the 32 hash bytes becomes two uppercase hex digits, which gives a 64-character
		// checksum.
		using (SHA256 hash = new SHA256Managed())
		{
			foreach (Byte b in hash.ComputeHash(Encoding.UTF8.GetBytes(key)))
				Sb.Append(b.ToString("X2"));
		}

		// Encode submit body
		JsonScoreSubmit data = new JsonScoreSubmit();
		data.id = id;
		data.name = score.name;
		data.score = score.score;
		data.checksum = Sb.ToString();

		using (UnityWebRequest request = UnityWebRequest.Post(_ScorePOST, JsonUtility.ToJson(data), _ContentType))
		{
			yield return request.SendWebRequest();
			// Only the three error results and Success are handled, so any other result leaves the
			// UI untouched.
			switch (request.result)
			{
				case UnityWebRequest.Result.ConnectionError:
				case UnityWebRequest.Result.DataProcessingError:
				case UnityWebRequest.Result.ProtocolError:
					// FAIL
					ui.SetInitialFailure();
					break;
				case UnityWebRequest.Result.Success:
					// Decode results
					ScoreQueryResponse response = ScoreQueryResponse.FromJSON(request.downloadHandler.text);
					ui.SetInitialScores(response.scores, response.page);
					break;
			}
		}
	}

	/// <summary>
	/// Fills the path with page first and then id.
	/// </summary>
	public static IEnumerator GetScores(ScoreUI ui, int page, string id)
	{
		// Format the request path
		string path = string.Format(_ScoreGET, page, id);

		using (UnityWebRequest request = UnityWebRequest.Get(path))
		{
			yield return request.SendWebRequest();
			switch (request.result)
			{
				case UnityWebRequest.Result.ConnectionError:
				case UnityWebRequest.Result.DataProcessingError:
				case UnityWebRequest.Result.ProtocolError:
					// FAIL
					ui.FailedScoresGlobal();
					break;
				case UnityWebRequest.Result.Success:
					// Decode results
					ScoreQueryResponse response = ScoreQueryResponse.FromJSON(request.downloadHandler.text);
					ui.SetHighScores(response.scores, -1, page * PageSize, false);
					break;
			}
		}
	}

	public static IEnumerator ResetScores(string id)
	{
		// Generate checksum encoded with our secret
		string key = string.Format("{0}.{1}", id, _ScoreSecret);

		// Calculate our checksum using SHA256 hash
		StringBuilder Sb = new StringBuilder();
		using (SHA256 hash = new SHA256Managed())
		{
			foreach (Byte b in hash.ComputeHash(Encoding.UTF8.GetBytes(key)))
				Sb.Append(b.ToString("X2"));
		}

		// Encode submit body
		JsonScoreReset data = new JsonScoreReset();
		data.id = id;
		data.checksum = Sb.ToString();

		// The reset checksum covers only the id and the secret. The response is not examined, so
		// the caller learns nothing about the outcome.
		using (UnityWebRequest request = UnityWebRequest.Post(_ScoreRESET, JsonUtility.ToJson(data), _ContentType))
		{
			yield return request.SendWebRequest();
		}
	}
}
