/*
 * Queues in-app purchase work as flags and runs it through one shared InAppPurchaseDialog. Request
 * methods only set flags. Update, called repeatedly, starts at most one dialog operation whenever
 * the dialog is idle, in the priority order product info, ticket info, purchase, consume. When an
 * operation ends with a non-OK result, or anything throws, every queued request is dropped and the
 * error flag is raised. IsDirty and ErrorOccurred are read-once flags that clear when read.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Services;
using System.IO;

namespace Local
{
	public static class LoIapService
	{
		private static readonly string c_freeSpaceTestFilename = "0.bin";

		static LoIapService()
		{
			s_iapDialog = new InAppPurchaseDialog();
		}

		public static InAppPurchaseProductList ProductList
		{
			get { return s_iapDialog.ProductList; }
		}

		public static bool IsBusy
		{
			get { return s_busy; }
		}

		/// <summary>
		/// Set by Update only when an operation has just ended, so only the first reader afterwards
		/// sees true.
		/// </summary>
		public static bool IsDirty
		{
			get
			{
				bool value = s_dirty;
				s_dirty = false;
				return value;
			}
		}

		public static bool ErrorOccurred
		{
			get
			{
				bool value = s_error;
				s_error = false;
				return value;
			}
		}

		/// <summary>
		/// Both the product list and the ticket info must have completed.
		/// </summary>
		public static bool CanBuy
		{
			get
			{
				return (s_iapDialog.IsProductInfoComplete == true && s_iapDialog.IsTicketInfoComplete == true);
			}
		}

		public static void RequestTicketInfo(bool checkFreeSpace = true)
		{
			s_ticketInfoRequested = true;
			// Or-ing keeps a pending free-space check alive until the next ticket fetch consumes
			// it, even if a later request passes false.
			s_ticketInfoRequestedCheckFreeSpace |= checkFreeSpace;
		}

		/// <summary>
		/// Product info is fetched only if still incomplete, while ticket info is always fetched
		/// again.
		/// </summary>
		public static void RequestRefresh()
		{
			if (s_iapDialog.IsProductInfoComplete == false)
			{
				s_productInfoRequested = true;
			}

			s_ticketInfoRequested = true;
		}

		/// <summary>
		/// Throws only while a purchase is queued but not yet started. Update clears the flag when
		/// it starts the dialog, so another purchase can be queued during a running one.
		/// </summary>
		public static void RequestPurchase(string productId)
		{
			if (s_purchaseRequested == false)
			{
				if (s_iapDialog.IsProductInfoComplete == false)
				{
					s_productInfoRequested = true;
				}

				if (s_iapDialog.IsTicketInfoComplete == false)
				{
					s_ticketInfoRequested = true;
				}

				s_purchaseRequested = true;
				s_purchaseProductId = productId;
			}
			else
			{
				throw new Exception("Purchase already pending");
			}
		}

		public static void RequestConsume(string productId)
		{
			if (s_consumeRequested == false)
			{
				if (s_iapDialog.IsProductInfoComplete == false)
				{
					s_productInfoRequested = true;
				}
				
				if (s_iapDialog.IsTicketInfoComplete == false)
				{
					s_ticketInfoRequested = true;
				}
				
				s_consumeRequested = true;
				s_consumeProductId = productId;
			}
			else
			{
				throw new Exception("Consume already pending");
			}
		}

		public static InAppPurchaseProduct GetProduct(string productId)
		{
			if (s_iapDialog.ProductList != null)
			{
				// Matches the product's Label against productId and returns null when nothing
				// matches.
				return s_iapDialog.ProductList.FirstOrDefault(product => product.Label == productId);
			}

			return null;
		}

		/// <summary>
		/// Clears only the queued request flags. The stored product ids and the free-space flag
		/// keep their values.
		/// </summary>
		private static void OnError()
		{
			//abort
			s_productInfoRequested = false;
			s_ticketInfoRequested = false;
			s_purchaseRequested = false;
			s_consumeRequested = false;

			//indicate error state
			s_error = true;
		}

		public static void Update()
		{
			try
			{
				// The value from the start of the call is kept, so an end of operation can be
				// detected below.
				bool busy = s_busy;

				if (s_busy)
				{
					if (s_iapDialog.State == CommonDialogState.None || s_iapDialog.State == CommonDialogState.Finished)
					{
						s_busy = false;

						//any dialog calls that returned any status other than success
						//indicate an unknown/error state
						if (s_iapDialog.Result != CommonDialogResult.OK)
						{
							OnError();
						}
					}
				}

				// Checked again after busy may have just been cleared, so a new operation can
				// start in the same call that saw the previous one finish.
				if (s_busy == false)
				{
					if (s_productInfoRequested)
					{
						s_busy = true;
						s_productInfoRequested = false;

						//get the product list
						s_iapDialog.GetProductInfo(null);

						LogState();
					}
					else if (s_ticketInfoRequested)
					{
						s_busy = true;
						s_ticketInfoRequested = false;

						//check the free space
						if (s_ticketInfoRequestedCheckFreeSpace)
						{
							s_ticketInfoRequestedCheckFreeSpace = false;

							// When the check fails, no dialog call is made, but s_busy stays true,
							// so the next Update decides from the dialog's current State and
							// Result.
							if (EnsureFreeSpace(65536))
							{
								//get user ticket info
								s_iapDialog.GetTicketInfo();
							}
							else
							{
								OnError();
							}
						}
						else
						{
							s_iapDialog.GetTicketInfo();
						}

						LogState();
					}
					else if (s_purchaseRequested)
					{
						s_busy = true;
						s_purchaseRequested = false;

						//check the free space
						if (EnsureFreeSpace(65536))
						{
							s_iapDialog.Purchase(s_purchaseProductId);
						}
						else
						{
							OnError();
						}

						LogState();
					}
					else if (s_consumeRequested)
					{
						s_busy = true;
						s_consumeRequested = false;

						if (EnsureFreeSpace(65536))
						{
							s_iapDialog.Consume(s_consumeProductId);
						}
						else
						{
							OnError();
						}

						LogState();
					}
				}

				// Dirty is raised only for a true-to-false change within this call. If one
				// operation finishes and another starts in the same call, busy ends true and
				// nothing is flagged.
				if (s_busy == false)
				{
					if (s_busy != busy)
					{
						s_dirty = true;
					}
				}
			}
			catch (Exception exc)
			{
				LoGlobalExceptionStore.SetLastException(exc);
				LoLog.WriteLine(exc.ToString());
				OnError();
			}
		}

		/// <summary>
		/// Deletes any old test file, writes the given number of zero bytes to /Documents, then
		/// deletes the file. Returns true only if all of this succeeds, and false for a
		/// non-positive size or on any exception.
		/// </summary>
		private static bool EnsureFreeSpace(int bytes)
		{
			if (bytes > 0)
			{
				try
				{
					string filename = string.Format("/Documents/{0}", c_freeSpaceTestFilename);

					if (File.Exists(filename))
					{
						File.Delete(filename);
					}

					using (FileStream testFile = File.Create(filename))
					{
						byte[] bigData = new byte[bytes];
						testFile.Write(bigData, 0, bytes);
					}

					File.Delete(filename);

					return true;
				}
				catch (Exception exc)
				{
					LoGlobalExceptionStore.SetLastException(exc);
					LoLog.WriteLine(exc);
				}
			}

			return false;
		}

		public static void LogState()
		{
		}

		public static void LogProduct(InAppPurchaseProduct product)
		{
		}

		private static InAppPurchaseDialog s_iapDialog;
		private static bool s_busy = false;
		private static bool s_dirty = false;
		private static bool s_error = false;
		private static bool s_productInfoRequested = false;
		private static bool s_ticketInfoRequested = false;
		private static bool s_ticketInfoRequestedCheckFreeSpace = false;
		private static bool s_purchaseRequested = false;
		private static string s_purchaseProductId = null;
		private static bool s_consumeRequested;
		private static string s_consumeProductId;
	}
}
