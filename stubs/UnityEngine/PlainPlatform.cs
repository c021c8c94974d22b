// Stand-in for the Unity engine (UnityEngine): the device and the network. There is no movie player and no
// network here: a WWW request ends with an error.
using System;
using System.Security.Cryptography;
using System.Text;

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

	/// <summary>A web request; there is no network, so it ends, one frame after it starts, with an error.</summary>
	public sealed class WWW : IDone
	{
		readonly string _url;
		readonly int _doneFrame;

		public WWW(string url)
		{
			_url = url;
			_doneFrame = Time.frameCount + 1;
		}

		public bool isDone { get { return Time.frameCount >= _doneFrame; } }

		bool IDone.Done { get { return isDone; } }

		public string error { get { return isDone ? "Cannot reach " + _url + ": there is no network." : null; } }

		public string text { get { return string.Empty; } }

		/// <summary>The downloaded texture: a blank one, as nothing was downloaded.</summary>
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
