/*
 * Lists the customer's saved cards in a grid and swaps between that list and an embedded
 * NewCardFragment for adding or editing a card. Card data lives in the MyAccountViewModel
 * singleton's CustomerCardListModel.CCList. The adapter, delete, edit and save paths all read that
 * one list. The list and the child form are toggled as two modes. The title, the list block and
 * the add button are shown or hidden together, and the child's view visibility decides which mode
 * is active. Back presses come from MyAccountActivity events that this fragment subscribes to in
 * initControls and unsubscribes from on OnUnBindBack.
 */
using System;
using Android.OS;
using Android.Views;
using Android.App;
using Android.Widget;
using QUARENEX.Mobiles.Android.Activities;
using QUARENEX.Mobiles.Android.Adapters;
using QUARENEX.Mobiles.Android.Custom;
using QUARENEX.Mobiles.Android.Helpers;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Models.DTO;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class CreditDebitCardsFragment : BaseFragment
    {
        /// <summary>
        /// Shared singleton that fetches, deletes and holds the customer's card list.
        /// </summary>
        MyAccountViewModel _accountViewModel;
        NewCardFragment newCardFragment;
        CardAdapter cardAdapter;

        LinearLayout cardsLayout;
        ExpandableGridView gridCards;
        TextView txtTitle, txtNoCards;
        Button btnAddNew;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override global::Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = inflater.Inflate(Resource.Layout.content_my_cards, container, false);

            _accountViewModel = MyAccountViewModel.Instance;

            initControls(view);
            syncData();

            return view;
        }

        void initControls(global::Android.Views.View view)
        {
            try
            {
                LoadingOverlay = view.FindViewById(Resource.Id.loading_panel);
                SclContent = view.FindViewById<UsefulScrollView>(Resource.Id.sclContent);
                InitClearFocus();

                BtnMoveTop = view.FindViewById<ImageButton>(Resource.Id.btnMoveTop);
                BtnMoveTop.Click += BtnMoveTop_Click;

                // The child fragment must be declared in content_my_cards with this id. It starts
                // hidden and reports its save and delete calls back through the events below.
                newCardFragment = ChildFragmentManager.FindFragmentById(Resource.Id.newCardFragment) as NewCardFragment;
                // The form starts hidden, so the screen opens in list mode.
                newCardFragment.View.Visibility = ViewStates.Gone;
                newCardFragment.OnCardCallStarted += OnCardCallStarted;
                newCardFragment.OnCardSaved += OnCardSaved;
                newCardFragment.OnCardDeleted += OnCardDeleted;

                cardsLayout = view.FindViewById<LinearLayout>(Resource.Id.cardsLayout);

                gridCards = view.FindViewById<ExpandableGridView>(Resource.Id.gridCards);
                gridCards.SetExpandedHeight(true);
                gridCards.ItemClick += GridCards_ItemClick;

                txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
                txtNoCards = view.FindViewById<TextView>(Resource.Id.txtNoCards);
                // Kept hidden until updateCards knows whether any cards exist.
                txtNoCards.Visibility = ViewStates.Gone;

                btnAddNew = view.FindViewById<Button>(Resource.Id.btnAddNew);
                btnAddNew.Click += BtnAddNew_Click;

                ((MyAccountActivity)ParentActivity).OnBack += Activity_OnBack;
                ((MyAccountActivity)ParentActivity).OnUnBindBack += Activity_OnUnBindBack;

            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CreditDebitCardsFragment.initControls");
            }
        }

        /// <summary>
        /// Removes both handlers, including this one, so later back presses from the activity no
        /// longer reach this fragment.
        /// </summary>
        void Activity_OnUnBindBack(object sender, EventArgs e)
        {
            try
            {
                ((MyAccountActivity)ParentActivity).OnBack -= Activity_OnBack;
                ((MyAccountActivity)ParentActivity).OnUnBindBack -= Activity_OnUnBindBack;
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CreditDebitCardsFragment.Activity_OnUnBindBack");
            }
        }

        /// <summary>
        /// Back in form mode returns to the list without saving. Back in list mode closes the
        /// activity.
        /// </summary>
        void Activity_OnBack(object sender, EventArgs e)
        {
            try
            {
                if (newCardFragment.View.Visibility == ViewStates.Visible)
                {
                    cardsLayout.Visibility = ViewStates.Visible;
                    btnAddNew.Visibility = ViewStates.Visible;
                    newCardFragment.View.Visibility = ViewStates.Gone;
                    txtTitle.SetText(Resource.String.btnManageCards);
                }
                else
                {
                    Activity.Finish();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CreditDebitCardsFragment.Activity_OnBack");
            }
        }

        void GridCards_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The grid position is used directly as an index into CCList, which holds because the
            // adapter is built from that same list.
            OnCardEdited(e.Position);
        }

        /// <summary>
        /// async void, so every failure must be caught here. The overlay is hidden in finally
        /// whether loading succeeds or not.
        /// </summary>
        async void syncData()
        {
            try
            {
                ShowLoadingOverlay();

                await _accountViewModel.GetCards();
                updateCards();
            }
            catch (Exception e)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, e, "CreditDebitCardsFragment.syncData");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        void updateCards()
        {
            // The "no cards" label shows when the model or list is null or the list is empty.
            if (_accountViewModel.CustomerCardListModel != null && _accountViewModel.CustomerCardListModel.CCList != null &&
                _accountViewModel.CustomerCardListModel.CCList.Count > 0)
            {
                txtNoCards.Visibility = ViewStates.Gone;
            }
            else
            {
                txtNoCards.Visibility = ViewStates.Visible;
            }

            // A fresh adapter is built each time, and its delete event is wired again. When the
            // model is missing, a null list is passed.
            cardAdapter = new CardAdapter(ParentActivity, Resource.Layout.cell_card, _accountViewModel.CustomerCardListModel?.CCList);
            cardAdapter.OnCardDelete += DeleteCard;
            gridCards.Adapter = cardAdapter;
        }

        void DeleteCard(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            // The clicked delete button carries its row's view holder in Tag, and that holder
            // gives the list index.
            int cardPosition = ((CardAdapterViewHolder)btn.Tag).position;

            AlertDialog.Builder builder = new AlertDialog.Builder(ParentActivity);
            AlertDialog alert = builder.Create();
            alert.SetMessage(GetString(Resource.String.CardDelete));
            alert.SetButton2(GetString(Resource.String.Yes), (c, ev) =>
            {
                // The list is checked again when Yes is pressed, because it may have been reloaded
                // while the dialog was open.
                if (_accountViewModel.CustomerCardListModel != null && _accountViewModel.CustomerCardListModel.CCList != null &&
                    _accountViewModel.CustomerCardListModel.CCList.Count > 0)
                {
                    AsyncDeleteCard(_accountViewModel.CustomerCardListModel.CCList[cardPosition]);
                }
            });
            alert.SetButton(GetString(Resource.String.No), (c, ev) => { });
            alert.Show();
        }

        async void AsyncDeleteCard(QUARENEX.Mobiles.Models.DTO.CreditCardModels card)
        {
            try
            {
                ShowLoadingOverlay();
                await _accountViewModel.DeleteCard(card);
                // After a delete the whole adapter is rebuilt from the view model's current list.
                updateCards();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CreditDebitCardsFragment.AsyncDeleteCard");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        async void BtnAddNew_Click(object sender, EventArgs e)
        {
            try
            {
                ShowLoadingOverlay();
                txtTitle.SetText(Resource.String.btnAddNewCard);

                cardsLayout.Visibility = ViewStates.Gone;
                btnAddNew.Visibility = ViewStates.Gone;

                newCardFragment.View.Visibility = ViewStates.Visible;
                // The child is switched into new-card mode before it loads, so its views match the
                // action.
                newCardFragment.UpdateViewsStatus(CardEditType.SaveNewCard);

                await newCardFragment.AddNewCustomerCard();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CreditDebitCardsFragment.BtnAddNew_Click");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }

        /// <summary>
        /// The child reports the start of a save or delete. The overlay shown here is hidden by
        /// OnCardSaved or OnCardDeleted.
        /// </summary>
        void OnCardCallStarted(object sender, string e)
        {
            ShowLoadingOverlay();
        }

        void OnCardSaved(object sender, string e)
        {
            HideLoadingOverlay();
            // Only a null or empty string returns to list mode. Any other text keeps the form on
            // screen.
            if (string.IsNullOrEmpty(e))
            {
                txtTitle.SetText(Resource.String.btnManageCards);
                // Unlike updateCards, this reuses the existing adapter, so updateCards must
                // already have run and set cardAdapter.
                cardAdapter.SetCardsData(_accountViewModel.CustomerCardListModel.CCList);
                cardAdapter.NotifyDataSetChanged();
                cardsLayout.Visibility = ViewStates.Visible;
                btnAddNew.Visibility = ViewStates.Visible;
                newCardFragment.View.Visibility = ViewStates.Gone;
            }
        }

        public void OnCardDeleted(object sender, string e)
        {
            HideLoadingOverlay();
            // Same return-to-list step as a save. The child's delete leaves the refreshed list in
            // the view model.
            if (string.IsNullOrEmpty(e))
            {
                txtTitle.SetText(Resource.String.btnManageCards);
                cardAdapter.SetCardsData(_accountViewModel.CustomerCardListModel.CCList);
                cardAdapter.NotifyDataSetChanged();
                cardsLayout.Visibility = ViewStates.Visible;
                btnAddNew.Visibility = ViewStates.Visible;
                newCardFragment.View.Visibility = ViewStates.Gone;
            }
        }

        public async void OnCardEdited(int position)
        {
            try
            {
                ShowLoadingOverlay();

                txtTitle.SetText(Resource.String.btnEditCard);
                cardsLayout.Visibility = ViewStates.Gone;
                btnAddNew.Visibility = ViewStates.Gone;

                newCardFragment.View.Visibility = ViewStates.Visible;
                newCardFragment.UpdateViewsStatus(CardEditType.EditExistingCard);

                // The position must be a valid CCList index. The overlay stays up until the child
                // has loaded the card into the form.
                await newCardFragment.EditExistingCustomerCard(_accountViewModel.CustomerCardListModel.CCList[position]);
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(ParentActivity, ParentActivity, ex, "CreditDebitCardsFragment.OnCardEdited");
            }
            finally
            {
                HideLoadingOverlay();
            }
        }
    }
}
