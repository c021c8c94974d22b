// Stand-in for the Unity engine (UnityEngine): the device and the network. There is no movie player; a WWW
// request fetches an http:// URL with a plain GET and reads a file:// URL, and ends with an error otherwise.
using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		/// <summary>A fixed identifier for this machine (a hash of its name).</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (SHA1 sha = SHA1.Create())
				{
					byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
					return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
				}
			}
		}
	}

	public enum FullScreenMovieControlMode
	{
		CancelOnInput = 2
	}

	public sealed class Handheld
	{
		/// <summary>There is no movie player: logs the request and returns at once, as after a cancelled movie.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: no movie player here for " + path);
			return false;
		}
	}

	/// <summary>A web request: an http:// URL is fetched with a plain GET, a file:// URL is read, on a worker
	/// thread; isDone turns true when it has ended, with the text or the error.</summary>
	public sealed class WWW : IDone
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly string _url;
		readonly Task<string> _request;

		public WWW(string url)
		{
			_url = url;
			_request = Fetch(url);
		}

		static async Task<string> Fetch(string url)
		{
			Uri uri = new Uri(url);
			if (uri.IsFile)
			{
				return await File.ReadAllTextAsync(uri.LocalPath);
			}
			if (uri.Scheme != Uri.UriSchemeHttp)
			{
				throw new NotSupportedException("Only http:// and file:// URLs can be fetched here.");
			}
			return await s_client.GetStringAsync(uri);
		}

		public bool isDone { get { return _request.IsCompleted; } }

		bool IDone.Done { get { return isDone; } }

		public string error
		{
			get { return _request.IsFaulted ? _request.Exception.GetBaseException().Message : null; }
		}

		public string text { get { return _request.IsCompletedSuccessfully ? _request.Result : string.Empty; } }

		/// <summary>The downloaded texture: a blank placeholder, as nothing is drawn here.</summary>
		public Texture2D textureNonReadable
		{
			get
			{
				Texture2D texture = new Texture2D(8, 8);
				texture.name = _url;
				return texture;
			}
		}
	}

	public sealed class AndroidJavaException : Exception
	{
	}
}
