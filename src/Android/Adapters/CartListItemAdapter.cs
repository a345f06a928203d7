/*
 * Binds shopping-cart items to list rows and turns taps on each row into changes on the shared
 * cart view model. GetView builds a row once, wiring its note editor, quantity buttons, delete
 * button and product links, and then fills it on every bind from the item at that position. A
 * quantity tap changes the item and its totals locally at once, but the server call is delayed by
 * a per-row countdown timer: each tap restarts the wait, so a burst of taps ends in one UpdateQty
 * call. Notes go to the cart through UpdateNote when the editor closes. Opening a product
 * subscribes to the catalog's update event, whose handler returns to MainActivity.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Helpers;
using QUARENEX.Mobiles.Android.Fragments;
using QUARENEX.Mobiles.Services.Contexts;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Store;
using System.Timers;
using QUARENEX.Mobiles.Android.Helpers;
using Com.Bumptech.Glide.Request;
using Com.Bumptech.Glide;
using QUARENEX.Mobiles.Android.Custom;
using System.Linq;

namespace QUARENEX.Mobiles.Android.Adapters
{
	/// <summary>
	/// List adapter over the cart items, reusing row views through CartListItemViewHolder stored in
	/// each view's Tag.
	/// </summary>
	public class CartListItemAdapter : BaseAdapter<ClientShoppingCartItem>
	{
		/// <summary>
		/// Cart view model singleton; every quantity, note and delete change goes through it.
		/// </summary>
		ClientShoppingCartViewModel _cart;
		Context _context;
		LayoutInflater _layoutInflater;
		int _layoutResourceId;
		/// <summary>
		/// Indexed by row position; the indexer, Count and the event handlers all read this list,
		/// and quantity changes mutate its items in place.
		/// </summary>
		IList<ClientShoppingCartItem> _cartItems;

		/// <summary>
		/// Fragment that receives the loading overlay, local-change and server-update
		/// notifications.
		/// </summary>
		CartFragment _updateListener;
		ProductCatalogViewModel _productCatalogViewModel;
		/// <summary>
		/// Set when a product is opened from a row, and checked and cleared by the catalog-updated
		/// handler, so only a catalog update that follows such a tap leads to navigation.
		/// </summary>
		Boolean _isProductDetailsOpen = false;

		/// <summary>
		/// Shared by all rows: holds the note of the last bound item that had one, or the last note
		/// saved from any row.
		/// </summary>
		string _note;

		/// <summary>
		/// Milliseconds to wait after the last quantity tap before the new quantity is sent.
		/// </summary>
		int QTY_CHANGE_DELAY = 500;
		/// <summary>
		/// Timer tick in milliseconds; each tick subtracts this from the row's TimeCount.
		/// </summary>
		int COUNTDOWN_INTERVAL = 50;

		/// <summary>
		/// Maps each row's timer back to its holder, because the Elapsed event only supplies the
		/// timer as sender.
		/// </summary>
		Dictionary<Timer, CartListItemViewHolder> _holders;

		/// <summary>
		/// Theme secondary color for the price that applies; the other color greys out the price
		/// that does not, and unavailable product names.
		/// </summary>
		Color _activePriceColor;
		Color _oldPriceColor;
		public CartListItemAdapter(Context context, int layoutResourceId, IList<ClientShoppingCartItem> cartItems, CartFragment updateListener)
		{
			_context = context;
			_layoutInflater = LayoutInflater.From(_context);
			_layoutResourceId = layoutResourceId;
			_cartItems = cartItems;
			_updateListener = updateListener;

			_productCatalogViewModel = ProductCatalogViewModel.Instance;

			_cart = ClientShoppingCartViewModel.Instance;

			_holders = new Dictionary<Timer, CartListItemViewHolder>();
		}
		/// <summary>
		/// The position is the id, so an id follows the row's place in the list, not the cart item.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}
		/// <summary>
		/// A null convertView means a new row: it is inflated, its handlers and timer are attached
		/// once and the holder goes into Tag. A recycled row only takes its holder back. Both then
		/// fill the views from this[position]. Any exception is shown in an error dialog, and
		/// convertView is still returned.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			try
			{
				CartListItemViewHolder holder;
				if (convertView == null)
				{
					holder = new CartListItemViewHolder();
					convertView = _layoutInflater.Inflate(_layoutResourceId, parent, false);

					holder.imgProduct = convertView.FindViewById<ImageView>(Resource.Id.imgProduct);
					holder.imgClock = convertView.FindViewById<ImageView>(Resource.Id.imgClock);
					holder.btnDelete = convertView.FindViewById<ImageButton>(Resource.Id.btnDelete);
					holder.txtProductName = convertView.FindViewById<TextView>(Resource.Id.txtProductName);
					// The layout's initial name color is kept so that binding an available item
					// can restore it after the row showed an unavailable one.
					holder.productNameColor = new Color(holder.txtProductName.CurrentTextColor);
					holder.txtQty = convertView.FindViewById<TextView>(Resource.Id.txtQty);
					holder.btnAddQty = convertView.FindViewById<RelativeLayout>(Resource.Id.btnAddQty);
					holder.btnRemoveQty = convertView.FindViewById<RelativeLayout>(Resource.Id.btnRemoveQty);
					holder.txtPrice = convertView.FindViewById<TextView>(Resource.Id.txtPrice);
					holder.txtOriginalPrice = convertView.FindViewById<TextView>(Resource.Id.txtOriginalPrice);
					holder.txtIsSpecial = convertView.FindViewById<TextView>(Resource.Id.txtIsSpecial);
					holder.txtIsSpecial.Visibility = ViewStates.Gone;

					holder.txtSpecialPrice = convertView.FindViewById<TextView>(Resource.Id.txtSpecialPrice);
					holder.txtSpecialPrice.Visibility = ViewStates.Gone;
					
					// Both price colors are read again on each inflation and stored in adapter
					// fields shared by all rows.
					_activePriceColor = GraphicsHelper.GetThemeColor(_context, Resource.Attribute.secondaryColorAttr);
					var inactiveColorString = convertView.Resources.GetString(Resource.Color.garlemald);
					_oldPriceColor = Color.ParseColor(inactiveColorString);

					holder.txtOriginalPrice.PaintFlags = PaintFlags.StrikeThruText;

					// Notes
					holder.addNotesLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.addNotesLayout);
					holder.addNotesEditLayout = convertView.FindViewById<RelativeLayout>(Resource.Id.addNotesEditLayout);
					holder.etNotes = convertView.FindViewById<EditText>(Resource.Id.etNotes);
					holder.txtNoteSave = convertView.FindViewById<TextView>(Resource.Id.txtNoteSave);
					holder.txtNoteTitle = convertView.FindViewById<TextView>(Resource.Id.txtNoteTitle);
					holder.txtNote = convertView.FindViewById<TextView>(Resource.Id.txtNote);

					// Add n Notes
					holder.addNotesLayout.Click += (object sender, EventArgs ea) =>
					{
						holder.addNotesLayout.Visibility = ViewStates.Gone;
						holder.addNotesEditLayout.Visibility = ViewStates.Visible;
						holder.etNotes.RequestFocus();

						InputMethodManager imm = (InputMethodManager)((Activity)_context).GetSystemService(Context.InputMethodService);
						var view = ((Activity)_context).CurrentFocus;
						if (view != null)
							imm.ShowSoftInput(view, ShowFlags.Implicit);
					};

					holder.quantityAddLayout = convertView.FindViewById<AndroidX.CardView.Widget.CardView>(Resource.Id.quantityAddLayout);
					holder.quantityBorderTop = convertView.FindViewById<RelativeLayout>(Resource.Id.quantityBorderTop);
					holder.quantityBorderBottom = convertView.FindViewById<RelativeLayout>(Resource.Id.quantityBorderBottom);
					holder.btnRemoveQtyR = convertView.FindViewById<RelativeLayout>(Resource.Id.btnRemoveQtyR);
					holder.btnAddQtyR = convertView.FindViewById<RelativeLayout>(Resource.Id.btnAddQtyR);
					holder.btnAddQtyC = convertView.FindViewById<RelativeLayout>(Resource.Id.btnAddQtyC);

					// save note field data
					Action NoteSave = () =>
					{
						if (holder.addNotesEditLayout.Visibility == ViewStates.Visible)
						{
							DismissKeyboard();

							holder.addNotesLayout.Visibility = ViewStates.Visible;
							holder.addNotesEditLayout.Visibility = ViewStates.Gone;

							if (!string.IsNullOrEmpty(holder.etNotes.Text))
							{
								holder.txtNoteTitle.Text = holder.etNotes.Text;
								_note = holder.etNotes.Text;
							}
							else
							{
								holder.txtNoteTitle.SetText(Resource.String.CartNotesAdd);
								_note = null;
							}
							var item = _cartItems[holder.position];
							_cart.UpdateNote(item.cartId, _note);
						}
					};
					// Touching anywhere on the cart list saves an open note. This handler is
					// attached once for every inflated row, and each one saves only its own row,
					// only while that row's editor is open. The touch is left to the list, which
					// still scrolls and takes row taps.
					var lvCart = parent.FindViewById<ExpandableGridView>(Resource.Id.gvCartList);
					if (lvCart != null)
					{
						lvCart.Touch += (object sender, View.TouchEventArgs ea) =>
						{
							NoteSave();
							ea.Handled = false;
						};
					}
					holder.txtNoteSave.Click += (sender, ea) =>
					{
						NoteSave();
					};
					// The keyboard's Done key saves like the save label.
					holder.etNotes.EditorAction += (object sender, TextView.EditorActionEventArgs e) =>
					{
						if (e.ActionId == ImeAction.Done)
						{
							NoteSave();
						}
					};

					// actions
					// Opening product details subscribes to the catalog update that follows, once
					// per adapter; the handler unsubscribes, so the singleton keeps no closed cart.
					holder.imgProduct.Click += (sender, ea) =>
					{
						_updateListener.ShowLoadingOverlay();
						ClientShoppingCartItem cartItem = this[holder.position];
						_isProductDetailsOpen = true;
						_productCatalogViewModel.OnCatalogUpdated -= _productCatalogViewModel_OnCatalogUpdated;
						_productCatalogViewModel.OnCatalogUpdated += _productCatalogViewModel_OnCatalogUpdated;
						_productCatalogViewModel.OpenProductDetail(cartItem);
					};

					holder.txtProductName.Click += (sender, ea) =>
					{
						_updateListener.ShowLoadingOverlay();
						ClientShoppingCartItem cartItem = this[holder.position];
						_isProductDetailsOpen = true;
						_productCatalogViewModel.OnCatalogUpdated -= _productCatalogViewModel_OnCatalogUpdated;
						_productCatalogViewModel.OnCatalogUpdated += _productCatalogViewModel_OnCatalogUpdated;
						_productCatalogViewModel.OpenProductDetail(cartItem);
					};

					// Deletes the item currently bound to this row, found through holder.position.
					holder.btnDelete.Click += (sender, ea) =>
					{
						deleteCartItem(this[holder.position]);
					};

					// Both quantity buttons use the holder rather than a captured item, so they
					// act on whatever item the row shows when tapped.
					holder.btnAddQty.Click += (sender, ea) =>
					{
						updateQty(holder, QuantityUpdateType.Add);
					};

					holder.btnRemoveQty.Click += (sender, ea) =>
					{
						updateQty(holder, QuantityUpdateType.Remove);
					};

					// Each inflated row gets its own timer, registered in _holders so OnCountDown
					// can find the row that owns it. Rows that are only recycled reuse their
					// timer. Its ticks are handed to the UI thread, which owns the rows.
					holder.CountDownTimer = new Timer();
					holder.CountDownTimer.Interval = COUNTDOWN_INTERVAL;
					holder.CountDownTimer.Elapsed += (sender, ea) => ((Activity)_context).RunOnUiThread(() => OnCountDown(sender, ea));
					_holders.Add(holder.CountDownTimer, holder);

					convertView.Tag = holder;
				}
				else
				{
					// Recycled row: handlers, timer and its _holders entry are already in place.
					holder = convertView.Tag as CartListItemViewHolder;
				}

				ClientShoppingCartItem item = this[position];

				holder.txtQty.Text = item.quantity.ToString();
				holder.txtIsSpecial.Visibility = ViewStates.Gone;

				// Four display cases. Special applied: regular price struck and grey, special
				// price in the active color. Special not applied: the reverse, plus the special
				// marker when the prices differ. In either case, equal regular and special prices
				// blank the struck text. Example: 3.00 regular, 2.50 special, not applied shows
				// "$3.00", a struck "$2.50" and the marker.
				if (item.itemCalculationModel.HasSpecialPrice)
				{
					holder.txtSpecialPrice.Visibility = ViewStates.Visible;

					if (item.byWeight)
					{
						// The custom format keeps the dollar sign as a literal and pads to two
						// decimals: 2.5 with IsMetric gives "$2.50/kg".
						holder.txtOriginalPrice.Text = string.Format(WorkContext.Instance.IsMetric ? "{0:$0.00}/kg" : "{0:$0.00}/lb", item.weightReguliarPrice);
						holder.txtSpecialPrice.Text = string.Format(WorkContext.Instance.IsMetric ? "{0:$0.00}/kg" : "{0:$0.00}/lb", item.weightSpecialsPrice);
					}
					else
					{
						holder.txtOriginalPrice.Text = string.Format("{0:$0.00}", item.itemCalculationModel.RegularPrice);
						holder.txtSpecialPrice.Text = string.Format("{0:$0.00}", item.itemCalculationModel.SpecialPrice);
					}

					if (item.itemCalculationModel.IsSpecialPriceApplied)
					{
						holder.txtOriginalPrice.SetTextColor(_oldPriceColor);
						holder.txtOriginalPrice.PaintFlags = PaintFlags.StrikeThruText | PaintFlags.AntiAlias;

						holder.txtSpecialPrice.SetTextColor(_activePriceColor);
						holder.txtSpecialPrice.PaintFlags = PaintFlags.AntiAlias;

						if (item.itemCalculationModel.RegularPrice == item.itemCalculationModel.SpecialPrice)
						{
							holder.txtOriginalPrice.Text = string.Empty;
						}
					}
					else
					{
						holder.txtOriginalPrice.SetTextColor(_activePriceColor);
						holder.txtOriginalPrice.PaintFlags = PaintFlags.AntiAlias;

						holder.txtSpecialPrice.SetTextColor(_oldPriceColor);
						holder.txtSpecialPrice.PaintFlags = PaintFlags.StrikeThruText | PaintFlags.AntiAlias;
						if (item.itemCalculationModel.RegularPrice == item.itemCalculationModel.SpecialPrice)
						{
							holder.txtSpecialPrice.Text = string.Empty;
						}
						else
						{
							holder.txtIsSpecial.Visibility = ViewStates.Visible;
						}
					}
				}
				else
				{
					// No special price: the struck second price is hidden and the strike-through
					// flag is reset, which a recycled row may carry.
					holder.txtSpecialPrice.Visibility = ViewStates.Gone;
					holder.txtOriginalPrice.PaintFlags = PaintFlags.AntiAlias;

					if (item.byWeight)
					{
						// For weighed items a positive weightSpecialsPrice is shown in place of
						// WeightPrice; zero or less falls back to WeightPrice.
						if (item.weightSpecialsPrice > 0)
						{
							holder.txtOriginalPrice.Text = string.Format(WorkContext.Instance.IsMetric ? "{0:$0.00}/kg" : "{0:$0.00}/lb", item.weightSpecialsPrice);
						}
						else
						{
							holder.txtOriginalPrice.Text = string.Format(WorkContext.Instance.IsMetric ? "{0:$0.00}/kg" : "{0:$0.00}/lb", item.itemCalculationModel.WeightPrice);
						}
					}
					else
					{
						holder.txtOriginalPrice.Text = string.Format("{0:$0.00}", item.itemCalculationModel.RegularPrice);
					}
				}


				// Line subtotal from the item's calculation model, independent of which unit price
				// is shown.
				holder.txtPrice.Text = string.Format("{0:$0.00}", item.itemCalculationModel.Subtotal);

				// A recycled row bound to an item without a note is cleared of the previous
				// item's note.
				if (!string.IsNullOrEmpty(item.customerNote))
				{
					_note = item.customerNote;
					holder.txtNoteTitle.Text = _note;
					holder.etNotes.Text = _note;
				}
				else
				{
					holder.txtNoteTitle.SetText(Resource.String.CartNotesAdd);
					holder.etNotes.Text = string.Empty;
				}

				// A URL without "http" (which also matches "https") is treated as relative and
				// joined to the API base URL.
				var imageUrl = item.PictureUrl.Get300SizeImage();
				if (!imageUrl.Contains("http"))
				{
					imageUrl = System.IO.Path.Combine(ApiUrl.BaseUrl, imageUrl);
				}

				// The product image is loaded with a placeholder and square transform; skipping
				// the memory cache makes each bind fetch it again rather than reuse a decoded
				// copy.
				var request = Glide.With(_context)
								   .Load(imageUrl.GetImageUrl())
								   .Apply(RequestOptions.PlaceholderOf(CustomThemes.Instance.PlaceHolder)
														.Transform(new SquareTransform(_context))
														.SkipMemoryCache(true));
				request.Into(holder.imgProduct);

				// i need this for access to correct item in event callbacks
				holder.position = position;

				// Optional view: only set when the layout contains it.
				if (holder.txtNote != null)
					holder.txtNote.Text = item.customerNote;

				// Items not available by the cutoff are greyed out, struck through and marked with
				// the clock icon. The available branch restores the name's color and drops the
				// strike-through, which a recycled row may carry.
				if (item.AvailableByCutoff)
				{
					holder.txtProductName.TextFormatted = item.productName.GetHtml();
					holder.txtProductName.SetTextColor(holder.productNameColor);
					holder.txtProductName.PaintFlags = PaintFlags.AntiAlias;
					holder.imgClock.Visibility = ViewStates.Gone;
					holder.imgProduct.Alpha = 1f;
				}
				else
				{
					holder.txtProductName.Text = item.productName.StripHTML();
					holder.txtProductName.SetTextColor(_oldPriceColor);
					holder.txtProductName.PaintFlags = PaintFlags.StrikeThruText | PaintFlags.AntiAlias;
					holder.imgClock.Visibility = ViewStates.Visible;
					holder.imgProduct.Alpha = 0.35f;
				}
			
				// Colors the add button for the current quantity and stock.
				updateAddToCartButtons(holder, item);
			}
			catch (Exception ex)
			{
				_context.ShowErrorDialog((Activity)_context, ex, "CartListItemAdapter.GetView");
			}
			return convertView;
		}

		/// <summary>
		/// Hides the soft keyboard for whichever view has focus in the activity; with no focused
		/// view it does nothing.
		/// </summary>
		void DismissKeyboard()
		{
			InputMethodManager imm = (InputMethodManager)((Activity)_context).GetSystemService(Context.InputMethodService);
			var view = ((Activity)_context).CurrentFocus;
			if (view != null)
				imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.None);
		}

		/// <summary>
		/// Accent color while another Add would pass checkStockEnough, gray otherwise. The button
		/// stays clickable; a blocked tap just returns early in updateQty.
		/// </summary>
		void updateAddToCartButtons(CartListItemViewHolder holder, ClientShoppingCartItem cartItem)
		{
			try
			{
				if (checkStockEnough(cartItem, QuantityUpdateType.Add))
				{
					holder.btnAddQty.SetBackgroundColor(GraphicsHelper.GetThemeColor(_context, Resource.Attribute.colorAccentAttr));
				}
				else
				{
					holder.btnAddQty.SetBackgroundColor(Color.Gray);
				}
			}
			catch (Exception ex)
			{
				_context.ShowErrorDialog((Activity)_context, ex, "CartListItemAdapter.updateAddToCartButtons");
			}
		}

		/// <summary>
		/// Checks if in stock quantity is enough
		/// </summary>
		/// <returns><c>true</c>, if stock enough was checked, <c>false</c> otherwise.</returns>
		/// <param name="cartItem">Cart item.</param>
		/// <param name="updateType">Update type.</param>
		bool checkStockEnough(ClientShoppingCartItem cartItem, QuantityUpdateType updateType)
		{
			if (cartItem.isCaseMode)
			{
				// on case
				if (updateType == QuantityUpdateType.Add)
				{
					var caseQty = 0;
					ClientShoppingCartItem _caseMode = _cart.ItemInCart(cartItem.storeProductId, false);
					if (_caseMode != null)
					{
						caseQty = _caseMode.quantity;
					}

					if (cartItem.quantity >= 1000 || (WorkContext.Instance.DisplayStockQtyLeft &&
					   ((((cartItem.quantity + 1) * cartItem.caseQty) + caseQty) > cartItem.stockQty)))
					{
						return false;
					}
				}
			}
			else
			{
				// on each
				if (updateType == QuantityUpdateType.Add)
				{
					var caseQty = 0;
					ClientShoppingCartItem _caseMode = _cart.ItemInCart(cartItem.storeProductId, true);
					if (_caseMode != null)
					{
						// In each mode the other entry's quantity is scaled by its caseQty: 2
						// entries of 12 plus 15+1 each is 40, allowed against a stock of 40.
						caseQty = _caseMode.quantity * _caseMode.caseQty;
					}

					if (cartItem.quantity >= 1000 || (WorkContext.Instance.DisplayStockQtyLeft &&
					   (caseQty + (cartItem.quantity + 1) > cartItem.stockQty)))
					{
						return false;
					}
				}
			}
			return true;
		}


		/// <summary>
		/// Unsubscribes first, so it runs once per product-detail tap. If that tap is pending it
		/// clears the flag and starts MainActivity with ClearTop and SingleTop from the context,
		/// which here must be a CartActivity.
		/// </summary>
		void _productCatalogViewModel_OnCatalogUpdated(object sender, CatalogViewModel e)
		{
			_productCatalogViewModel.OnCatalogUpdated -= _productCatalogViewModel_OnCatalogUpdated;
			if (_isProductDetailsOpen)
			{
				_isProductDetailsOpen = false;
				Intent intent = new Intent(_context, typeof(Activities.MainActivity));
				intent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
				((Activities.CartActivity)_context).StartActivity(intent);
			}
		}

		public override ClientShoppingCartItem this[int position]
		{
			get { return _cartItems[position]; }
		}

		/// <summary>
		/// A null list counts as empty, so no rows are requested.
		/// </summary>
		public override int Count
		{
			get { return _cartItems == null ? 0 : _cartItems.Count; }
		}

		/// <summary>
		/// Deletes through the cart view model and then tells the fragment to refresh, with an
		/// empty message.
		/// </summary>
		void deleteCartItem(ClientShoppingCartItem item)
		{
			_cart.DeleteCartItemInCart(item.cartId);
			_updateListener.OnServerCartItemUpdated("");
		}

		/// <summary>
		/// Add is checked against stock, Remove stops at 1 (removal is done by delete). The item's
		/// quantity is changed in place, the cart totals are recalculated, the row and fragment are
		/// updated at once and the server call is scheduled via startUpdateCart.
		/// </summary>
		void updateQty(CartListItemViewHolder holder, QuantityUpdateType type)
		{
			try
			{
				var item = _cartItems[holder.position];

				if (!checkStockEnough(item, type))
				{
					return;
				}

				if (type == QuantityUpdateType.Add)
				{
					item.quantity += 1;
				}
				else if (type == QuantityUpdateType.Remove)
				{
					if (item.quantity <= 1)
						return;
					item.quantity -= 1;
				}

				// Recalculates every item's calculation model so the Subtotal read just below
				// reflects the new quantity.
				_cart.PrepareCalculationsModel();

				holder.txtQty.Text = item.quantity.ToString();
				holder.txtPrice.Text = string.Format("{0:$0.00}", item.itemCalculationModel.Subtotal);

				_updateListener.OnCartItemChanged();
				updateAddToCartButtons(holder, item);

				startUpdateCart(holder, item);
			}
			catch (Exception ex)
			{
				_context.ShowErrorDialog((Activity)_context, ex, "CartListItemAdapter.updateQty");
			}
		}

		/// <summary>
		/// Each tap resets the countdown to the full delay, so the send happens 500 ms after the
		/// last tap: taps at 0 and 300 ms send once near 800 ms.
		/// </summary>
		void startUpdateCart(CartListItemViewHolder holder, ClientShoppingCartItem item)
		{
			try
			{
				holder.TimeCount = QTY_CHANGE_DELAY;
				// The tapped item is kept for the send, as the row may be recycled for another
				// item before it; a change still waiting for another item goes out at once.
				if (holder.CountDownTimer.Enabled && holder.updateItem != item)
				{
					updateCart(holder.updateItem);
				}
				holder.updateItem = item;
				if (!holder.CountDownTimer.Enabled)
				{
					holder.CountDownTimer.Start();
				}
			}
			catch (Exception ex)
			{
				_context.ShowErrorDialog((Activity)_context, ex, "CartListItemAdapter.startUpdateCart");
			}
		}

		/// <summary>
		/// Runs on the UI thread, posted there from the System.Timers thread pool thread every
		/// COUNTDOWN_INTERVAL ms. The holder is found by the timer that raised the event. Example:
		/// 500 / 50 gives ten ticks before the send.
		/// </summary>
		void OnCountDown(object sender, ElapsedEventArgs e)
		{
			try
			{
				Timer timer = (Timer)sender;
				// Every timer is added to _holders when its row is inflated, so the lookup finds
				// the owning holder.
				CartListItemViewHolder holder = _holders[timer];
				holder.TimeCount -= COUNTDOWN_INTERVAL;

				// Reaching zero stops the timer before sending, so one burst produces a single
				// call until the next tap starts it again.
				if (holder.TimeCount <= 0)
				{
					holder.CountDownTimer.Stop();
					// The item is the one tapped, even if the recycled row was rebound to another
					// position during the countdown.
					updateCart(holder.updateItem);
				}
			}
			catch (Exception ex)
			{
				_context.ShowErrorDialog((Activity)_context, ex, "CartListItemAdapter.OnCountDown");
			}
		}

		/// <summary>
		/// Sends the item's quantity at call time, so several taps during one countdown arrive as
		/// one call with the final value.
		/// </summary>
		void updateCart(ClientShoppingCartItem item)
		{
			try
			{
				_cart.UpdateQty(item.cartId, item.quantity);
			}
			catch (Exception ex)
			{
				_context.ShowErrorDialog((Activity)_context, ex, "CartListItemAdapter.updateCart");
			}
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in a View's Tag.
		/// </summary>
		class CartListItemViewHolder : Java.Lang.Object
		{
			public ImageButton btnDelete { get; set; }
			public ImageView imgProduct { get; set; }
			public ImageView imgClock { get; set; }
			public TextView txtProductName { get; set; }
			public Color productNameColor { get; set; }
			public TextView txtQty { get; set; }
			public RelativeLayout btnAddQty { get; set; }
			public RelativeLayout btnRemoveQty { get; set; }
			public RelativeLayout btnRemoveQtyR { get; set; }
			public RelativeLayout btnAddQtyR { get; set; }
			public RelativeLayout btnAddQtyC { get; set; }
			public TextView txtPrice { get; set; }

			/// <summary>
			/// Per-row debounce timer, created once when the row is inflated.
			/// </summary>
			public Timer CountDownTimer { get; set; }
			public bool isRunning { get; set; }
			/// <summary>
			/// Milliseconds left before the pending quantity is sent; reset by every tap.
			/// </summary>
			public int TimeCount { get; set; }
			/// <summary>
			/// Set on every bind; handlers use it to find the row's current item in _cartItems.
			/// </summary>
			public int position { get; set; }
			/// <summary>
			/// Item whose quantity the countdown will send, kept apart from position because the
			/// row can be rebound first.
			/// </summary>
			public ClientShoppingCartItem updateItem { get; set; }

			// Add n Notes
			public RelativeLayout addNotesLayout;
			public RelativeLayout addNotesEditLayout;

			public TextView txtOriginalPrice { get; set; }
			public TextView txtIsSpecial { get; set; }
			public TextView txtSpecialPrice { get; set; }
			public TextView txtNoteSave;
			public TextView txtNoteTitle;
			public EditText etNotes;

			public TextView txtNote;
			public AndroidX.CardView.Widget.CardView quantityAddLayout;
			public RelativeLayout quantityBorderTop { get; set; }
			public RelativeLayout quantityBorderBottom { get; set; }
		}
	}
}
