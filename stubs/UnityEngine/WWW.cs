// Stands in for part of Unity's engine: UnityEngine.WWW, a download of a URL on a worker thread.
// http(s) URLs are fetched with a GET through HttpClient; file:// URLs are read from the disk.
// A coroutine that yields it waits until isDone.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client_ = new HttpClient();

		readonly string url_;
		volatile bool isDone_;
		byte[] bytes_;
		string error_;
		Texture2D texture_;

		public WWW(string url)
		{
			url_ = url;
			Task.Run(() => Fetch());
		}

		void Fetch()
		{
			try
			{
				var uri = new Uri(url_);
				if (uri.IsFile)
				{
					bytes_ = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					using (var response = client_.GetAsync(uri).GetAwaiter().GetResult())
					{
						bytes_ = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (!response.IsSuccessStatusCode)
							error_ = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				error_ = e.GetBaseException().Message;
				bytes_ = new byte[0];
			}
			isDone_ = true;
		}

		public bool isDone { get { return isDone_; } }
		public override bool keepWaiting { get { return !isDone_; } }

		/// <summary>The error message, or null when the download went well (null too while not done).</summary>
		public string error { get { return isDone_ ? error_ : null; } }

		public byte[] bytes { get { return isDone_ ? bytes_ : new byte[0]; } }

		/// <summary>The downloaded data as UTF-8 text ("" while not done).</summary>
		public string text
		{
			get
			{
				if (!isDone_ || bytes_ == null) return "";
				int skip = bytes_.Length >= 3 && bytes_[0] == 0xEF && bytes_[1] == 0xBB && bytes_[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(bytes_, skip, bytes_.Length - skip);
			}
		}

		/// <summary>
		/// A blank texture the size of the downloaded image (read from its PNG header);
		/// data that is not an image gives an 8x8 texture, as Unity's question-mark texture.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (texture_ != null) return texture_;
				int w, h;
				if (!isDone_ || !ImageSize(bytes_, out w, out h)) { w = 8; h = 8; }
				texture_ = new Texture2D(w, h) { name = "" };
				return texture_;
			}
		}

		static bool ImageSize(byte[] b, out int w, out int h)
		{
			w = h = 0;
			if (b == null) return false;
			// PNG: signature, then the IHDR chunk with big-endian width and height.
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return true;
			}
			return false;
		}

		public void Dispose() { }
	}
}
