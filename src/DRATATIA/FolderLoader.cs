/*
 * Walks a folder tree on a background thread in shuffled order and loads each supported image as
 * one Direct3D texture per device, plus an optional thumbnail bitmap. The loaded pictures go to
 * the consumer through a queue that the loader caps at four entries. Start joins any earlier
 * loader, releases and clears queued pictures, then launches a new one, while the consumer polls
 * Dequeue. Both sides lock the queue, and the loader checks threadIsExit between files and while
 * waiting for room.
 */
using Microsoft.DirectX.Direct3D;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;

namespace DRATATIA
{
	class FolderLoader
	{
		List<Device> devices;

		Thread thread;
		bool threadIsExit;

		FloorImageMode _floorImageMode;

		public FloorImageMode floorImageMode
		{
			get { return _floorImageMode; }
			set
			{
				// Leaving folder mode, or reassigning it while in it, joins the loader first, so
				// no picture is loaded after the change.
				if( _floorImageMode == FloorImageMode.FolderImages ){ KillThread(); }
				_floorImageMode = value;
			}
		}

		String floorImageFolderName = "";
		Random random = new Random();

		public Size floorThumbSize = new Size(0, 0);

		/// <summary>
		/// The textures follow the order of devices, size is the source image size, and bitmap is
		/// null when floorThumbSize is empty.
		/// </summary>
		public class LoadedTexture
		{
			public List<Texture> textures;
			public Size size;
			public Bitmap bitmap;

			public LoadedTexture(List<Texture> textures, Size size, Bitmap bitmap)
			{
				this.textures = textures;
				this.size = size;
				this.bitmap = bitmap;
			}
		}

		/// <summary>
		/// Shared by the loader thread and Dequeue; both lock the queue object itself.
		/// </summary>
		Queue<LoadedTexture> folderTextureQueue = new Queue<LoadedTexture>();

		public FolderLoader(List<Device> devices)
		{
			this.devices = devices;
		}

		public int GetQueueCount()
		{
			return folderTextureQueue.Count;
		}

		/// <summary>
		/// Swaps each position with a random one, in place; arrays shorter than two are left
		/// untouched.
		/// </summary>
		void Shuffle(string[] fs)
		{
			if (fs.Length < 2) { return; }

			for (int i = 0; i < fs.Length; ++i)
			{
				int ti = random.Next() % fs.Length;
				String t = fs[i];
				fs[i] = fs[ti];
				fs[ti] = t;
			}
		}

		/// <summary>
		/// Disposes every texture and the bitmap, if there is one; the list itself is not cleared.
		/// </summary>
		static void Release(List<Texture> textures, Bitmap bitmap)
		{
			foreach (Texture t in textures) { t.Dispose(); }
			if (bitmap != null) { bitmap.Dispose(); }
		}

		/// <summary>
		/// Depth first: all files of this folder, then each subfolder recursively, both in shuffled
		/// order. An exception on one file skips only that file.
		/// </summary>
		void SearchFiles(String folder, String searchPattern)
		{
			String[] fs = Directory.GetFiles(folder, searchPattern);

			Shuffle(fs);

			foreach (String f in fs)
			{
				try
				{
					var ext = Path.GetExtension(f).ToLower();
					Boolean isOkExt = true;
					switch (ext)
					{
						case ".dds":
						case ".bmp":
						case ".png":
						case ".jpg":
						case ".jpeg":
						case ".dib":
						case ".gif":
						case ".pfm":
						case ".tga":
						case ".hdr":
						case ".tif":
						case ".ppm":
							break;
						default:
							isOkExt = false;
							break;
					}

					if (isOkExt)
					{
						ImageInformation[] iis = { TextureLoader.ImageInformationFromFile(f) };
						foreach (ImageInformation ii in iis)
						{
							if (ii.ResourceType == ResourceType.Textures)
							{
								Bitmap bmp = null;
								List<Texture> textures = new List<Texture>();
								// textures[i] belongs to devices[i].
								for (int i = 0; i < devices.Count; ++i)
								{
									textures.Add(TextureLoader.FromFile(devices[i], f));
								}

								if (floorThumbSize != Size.Empty)
								{
									// Fits the image inside the thumbnail box, keeping its aspect.
									// Example: 800x600 (1.33) into 200x100 (2.0) is limited by
									// height, giving 800*100/600 = 133 by 100, with integer
									// division truncating.
									float reductionRatio = (float)ii.Width / ii.Height;
									float ratio = (float)floorThumbSize.Width / floorThumbSize.Height;
									Size nSize;
									if (reductionRatio < ratio)
									{
										nSize = new Size(ii.Width * floorThumbSize.Height / ii.Height, floorThumbSize.Height);
									}
									else
									{
										nSize = new Size(floorThumbSize.Width, ii.Height * floorThumbSize.Width / ii.Width);
									}

									// The thumbnail is made from the first device's texture, saved
									// as BMP and then scaled.
									using (GraphicsStream gs = TextureLoader.SaveToStream(ImageFileFormat.Bmp, textures[0]))
									using (Bitmap b = new Bitmap(gs))
									{
										bmp = new Bitmap(b, nSize.Width, nSize.Height);
										gs.Close();
									}
								}

								// Waits for room in the queue, checking every 100 ms; a stop
								// request ends the wait.
								while (!threadIsExit)
								{
									lock (folderTextureQueue)
									{
										if (folderTextureQueue.Count < 4)
										{
											folderTextureQueue.Enqueue(new LoadedTexture(textures, new Size(ii.Width, ii.Height), bmp));
											textures = null;
											break;
										}
									}
									if (textures == null) { break; }

									Thread.Sleep(100);
								}
								// A stop request leaves the picture unqueued: its textures and
								// thumbnail are released here.
								if (textures != null) { Release(textures, bmp); }
							}
						}
					}
				}
				catch { }

				//ここで終了することにより次のフォルダへ行かない
				if (threadIsExit) { return; }
			}

			//フォルダ
			{
				// Subfolders are visited only after every file here.
				String[] ds = Directory.GetDirectories(folder);

				Shuffle(ds);

				foreach (String d in ds)
				{
					// A subfolder that can't be listed is passed over, as a file that can't be read is.
					try { SearchFiles(d, searchPattern); } catch { }
					if (threadIsExit) { break; }
				}
			}
		}

		/// <summary>
		/// Restarts the walk from the root after each full pass until a stop is requested; an
		/// exception escaping SearchFiles ends the thread.
		/// </summary>
		void ThreadMain()
		{
			while (!threadIsExit)
			{
				try
				{
					SearchFiles(floorImageFolderName, "*.*");
				}
				catch
				{
					//次のイメージへいってしまうのでスレッド終了
					break;
				}
			}
		}

		/// <summary>
		/// Blocks until the loader returns, which can include finishing the file in hand. The flag
		/// stays set until Start clears it.
		/// </summary>
		public void KillThread()
		{
			if (thread != null)
			{
				threadIsExit = true;
				thread.Join();
				thread = null;
			}
		}

		public void Start(String folderName)
		{
			KillThread();

			floorImageMode = FloorImageMode.FolderImages;
			floorImageFolderName = folderName;
			// The queue is emptied only after the old thread has been joined, so no stale picture
			// can arrive afterwards. Pictures still queued are released.
			foreach (LoadedTexture lt in folderTextureQueue) { Release(lt.textures, lt.bitmap); }
			folderTextureQueue.Clear();
			threadIsExit = false;

			thread = new Thread(ThreadMain);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Never blocks and returns null when the queue is empty; the caller then owns the textures
		/// and bitmap.
		/// </summary>
		public LoadedTexture Dequeue()
		{
			LoadedTexture result = null;

			lock (folderTextureQueue)
			{
				if (folderTextureQueue.Count > 0)
				{
					result = folderTextureQueue.Dequeue();
				}
			}

			return result;
		}
	}
}
