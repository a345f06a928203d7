/*
 * Presents a payment-card form (holder name, number and security code text boxes plus card type,
 * expiry month and expiry year spinners) and moves its contents to and from a PaymentInfoModel
 * held in _paymentInfo. Data is loaded by AddNewCustomerCard or EditExistingCustomerCard, which
 * then call UpdateCardData to bind the spinner lists and preselect the current values.
 * UpdateViewsStatus sets _editType, which picks the visible buttons and decides whether SaveCard
 * edits or adds the card through the shared MyAccountViewModel. SaveCard and GetPaymentInfo both
 * run CardValidate first and read its result from isAllInputValid. OnCreateView must run before
 * any other method, since they all use the controls it finds.
 */
using System;
using AndroidX.Fragment.App;
using Android.Views;
using Android.OS;
using QUARENEX.Mobiles.Models;
using QUARENEX.Mobiles.Android.Adapters;
using Android.Widget;
using QUARENEX.Mobiles.Models.DTO;
using QUARENEX.Mobiles.Android.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QUARENEX.Mobiles.Android.Fragments
{
    public class NewCardFragment : Fragment
    {
        /// <summary>
        /// Public delegate fields, raised with a null sender. OnCardCallStarted gets an empty
        /// string before a view-model call starts; OnCardSaved gets an empty string on success or
        /// the error text on failure.
        /// </summary>
        public EventHandler<string> OnCardCallStarted;
        public EventHandler<string> OnCardSaved;
        public EventHandler<string> OnCardDeleted;


        /// <summary>
        /// Taken from the view model's shared Instance in OnCreateView, so saved and deleted cards
        /// go through the same object the rest of the app uses.
        /// </summary>
        private MyAccountViewModel _accountViewModel;
        /// <summary>
        /// Holds the spinner lists and the card values; spinner positions index straight into its
        /// lists. Null until a load method succeeds, and SaveCard reads it without a null check, so
        /// a load method has to run before saving.
        /// </summary>
        private PaymentInfoModel _paymentInfo;
        /// <summary>
        /// Set only by EditExistingCustomerCard and passed unchanged to DeleteCard.
        /// </summary>
        private CreditCardModels _card;
        /// <summary>
        /// Set only by UpdateViewsStatus; SaveCard calls SaveEditCard for EditExistingCard and
        /// AddCard for every other value.
        /// </summary>
        private CardEditType _editType;

        private Spinner spnCard;
        private Spinner spnExpireMonth;
        private Spinner spnExpireYear;

        private EditText etCardHolderName;
        private EditText etCardNumber;
        private EditText etSecurityCode;

        private TextView txtExpireDateError;

        private LinearLayout buttonsLayout;
        private Button btnDelete, btnAddCard;
        /// <summary>
        /// Result of the latest CardValidate call; it is reset to true at the start of each call.
        /// </summary>
        private bool isAllInputValid;


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            View view = inflater.Inflate(Resource.Layout.new_card, container, false);
            _accountViewModel = MyAccountViewModel.Instance;

            initControls(view);

            return view;
        }

        /// <summary>
        /// Finds every control and wires the buttons; Save and Add Card both lead to SaveCard. A
        /// missing view id leaves a null control, so the Click subscription throws and the error
        /// dialog is shown instead.
        /// </summary>
        private void initControls(View view)
        {
            try
            {
                spnCard = view.FindViewById<Spinner>(Resource.Id.spnCard);
                spnExpireMonth = view.FindViewById<Spinner>(Resource.Id.spnExpireMonth);
                spnExpireYear = view.FindViewById<Spinner>(Resource.Id.spnExpireYear);

                etCardNumber = view.FindViewById<EditText>(Resource.Id.etCardNumber);
                etCardHolderName = view.FindViewById<EditText>(Resource.Id.etCardHolderName);
                etSecurityCode = view.FindViewById<EditText>(Resource.Id.etSecurityCode);
                txtExpireDateError = view.FindViewById<TextView>(Resource.Id.txtExpireDateError);

                buttonsLayout = view.FindViewById<LinearLayout>(Resource.Id.newCardButtonsLayout);
                btnDelete = view.FindViewById<Button>(Resource.Id.btnDelete);
                btnAddCard = view.FindViewById<Button>(Resource.Id.btnAddCard);

                btnDelete.Click += BtnDelete_Click;
                btnAddCard.Click += BtnAddCard_Click;
                view.FindViewById<Button>(Resource.Id.btnSave).Click += BtnSave_Click;

            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.initControls");
            }

        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            DeleteCard();
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            SaveCard();
        }

        private void BtnAddCard_Click(object sender, EventArgs e)
        {
            SaveCard();
        }


        /// <summary>
        /// Must be called after OnCreateView because it touches the button views. CreateBillingCard
        /// hides both the button row and Add Card, SaveNewCard shows only Add Card, and
        /// EditExistingCard shows only the button row.
        /// </summary>
        public void UpdateViewsStatus(CardEditType type)
        {
            _editType = type;

            switch (_editType)
            {
                case CardEditType.CreateBillingCard:
                    buttonsLayout.Visibility = ViewStates.Gone;
                    btnAddCard.Visibility = ViewStates.Gone;
                    break;

                case CardEditType.SaveNewCard:
                    buttonsLayout.Visibility = ViewStates.Gone;
                    btnAddCard.Visibility = ViewStates.Visible;
                    break;

                case CardEditType.EditExistingCard:
                    buttonsLayout.Visibility = ViewStates.Visible;
                    btnAddCard.Visibility = ViewStates.Gone;
                    break;

            }
        }


        /// <summary>
        /// Does nothing while _paymentInfo is null. For each spinner it builds a new adapter over
        /// the model's list, finds the first item matching the stored value and selects its index.
        /// For example, if ExpireMonths is a placeholder followed by twelve months and ExpireMonth
        /// is the fourth month's Value, position 4 is selected. With no match, the spinner stays at
        /// position 0, which CardValidate treats as not chosen.
        /// </summary>
        public void UpdateCardData()
        {
            try
            {
                if (_paymentInfo != null)
                {
                    etCardHolderName.Text = _paymentInfo.CardholderName;
                    etCardNumber.Text = _paymentInfo.CardNumber;
                    etSecurityCode.Text = _paymentInfo.CardCode;
                    var cardAdapter = new DeliverOnDropdownListAdapter(Activity, _paymentInfo.CreditCardTypes);
                    spnCard.Adapter = cardAdapter;
                    var defaultCard = _paymentInfo.CreditCardTypes.FirstOrDefault(x => x.Value == _paymentInfo.CreditCardType);

                    if (defaultCard != null)
                    {
                        int a = _paymentInfo.CreditCardTypes.IndexOf(defaultCard);
                        if (a >= 0)
                        {
                            spnCard.SetSelection(a);
                        }
                    }

                    var expireMonthAdapter = new DeliverOnDropdownListAdapter(Activity, _paymentInfo.ExpireMonths);
                    spnExpireMonth.Adapter = expireMonthAdapter;
                    var defaultExpireMonth = _paymentInfo.ExpireMonths.FirstOrDefault(x => x.Value == _paymentInfo.ExpireMonth);

                    if (defaultExpireMonth != null)
                    {
                        int a = _paymentInfo.ExpireMonths.IndexOf(defaultExpireMonth);
                        if (a >= 0)
                        {
                            spnExpireMonth.SetSelection(a);
                        }
                    }


                    var expireYearAdapter = new DeliverOnDropdownListAdapter(Activity, _paymentInfo.ExpireYears);
                    spnExpireYear.Adapter = expireYearAdapter;
                    // The year is matched on Text, while card type and month are matched on Value.
                    var defaultExpireYear = _paymentInfo.ExpireYears.FirstOrDefault(x => x.Text == _paymentInfo.ExpireYear);
                    if (defaultExpireYear != null)
                    {
                        int a = _paymentInfo.ExpireYears.IndexOf(defaultExpireYear);
                        if (a >= 0)
                        {
                            spnExpireYear.SetSelection(a);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.UpdateCardData");
            }
        }

        /// <summary>
        /// The fetched result is assigned before the null check. A null result therefore clears
        /// _paymentInfo but leaves the controls showing their previous data.
        /// </summary>
        public async Task AddNewCustomerCard()
        {
            try
            {
                _paymentInfo = await _accountViewModel.GetAddCard();

                if (_paymentInfo != null)
                {
                    UpdateCardData();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.AddNewCustomerCard");
            }
        }

        /// <summary>
        /// Copies the caller's lists into new SelectList objects, so later changes to those lists
        /// do not reach the spinners. Only the lists are set on the new model, so the text boxes
        /// receive its unset card fields. A null list throws from ToArray, and the error dialog is
        /// shown.
        /// </summary>
        public void AddNewCustomerCard(List<SelectListItem> cardsTypes, List<SelectListItem> ExpireYears, List<SelectListItem> ExpireMonths)
        {
            try
            {
                var newCardTypes = new SelectList();
                newCardTypes.AddRange(cardsTypes.ToArray());

                var newExpireYears = new SelectList();
                newExpireYears.AddRange(ExpireYears.ToArray());

                var newExpireMonths = new SelectList();
                newExpireMonths.AddRange(ExpireMonths.ToArray());

                _paymentInfo = new PaymentInfoModel { CreditCardTypes = newCardTypes, ExpireYears = newExpireYears, ExpireMonths = newExpireMonths };

                UpdateCardData();
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.AddNewCustomerCard");
            }
        }

        /// <summary>
        /// _card is stored before the fetch, so DeleteCard still has it if the fetch fails. Unlike
        /// AddNewCustomerCard, a null result keeps the previous _paymentInfo.
        /// </summary>
        public async Task EditExistingCustomerCard(CreditCardModels card)
        {
            try
            {
                _card = card;
                var paymentInfo = await _accountViewModel.GetEditCard(_card);

                if (paymentInfo != null)
                {
                    _paymentInfo = paymentInfo;
                    UpdateCardData();
                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.EditExistingCustomerCard");
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. The outcome is reported only through OnCardSaved
        /// and dialogs, and exceptions are handled here.
        /// </summary>
        public async void SaveCard()
        {
            try
            {
                string cardHolder = etCardHolderName.Text;
                string cardNumber = etCardNumber.Text;
                string securityCode = etSecurityCode.Text;
                txtExpireDateError.Visibility = ViewStates.Gone;
                txtExpireDateError.Text = "";
                CardValidate();

                if (!isAllInputValid)
                    return;

                // Raised only after validation passes, so an invalid form never signals a call
                // that does not follow.
                OnCardCallStarted?.Invoke(null, "");

                // Because the user might have changed them, we need to updated the PaymentInfo model

                if (_paymentInfo.CreditCardTypes != null && spnCard.SelectedItemPosition < _paymentInfo.CreditCardTypes.Count)
                    _paymentInfo.CreditCardType = _paymentInfo.CreditCardTypes[spnCard.SelectedItemPosition].Value;

                // Spinner positions are copied back as list Values because the user may have
                // changed the selections since UpdateCardData ran.
                if (_paymentInfo.ExpireMonths != null && spnExpireMonth.SelectedItemPosition < _paymentInfo.ExpireMonths.Count)
                    _paymentInfo.ExpireMonth = _paymentInfo.ExpireMonths[spnExpireMonth.SelectedItemPosition].Value;

                if (_paymentInfo.ExpireYears != null && spnExpireYear.SelectedItemPosition < _paymentInfo.ExpireYears.Count)
                    _paymentInfo.ExpireYear = _paymentInfo.ExpireYears[spnExpireYear.SelectedItemPosition].Value;



                _paymentInfo.CardholderName = etCardHolderName.Text;
                _paymentInfo.CardNumber = etCardNumber.Text;
                _paymentInfo.CardCode = etSecurityCode.Text;


                string errorMessage = "";

                // _editType picks the endpoint; every type except EditExistingCard adds a new
                // card.
                if (_editType == CardEditType.EditExistingCard)
                {
                    errorMessage = await _accountViewModel.SaveEditCard(_paymentInfo);
                }
                else
                {
                    errorMessage = await _accountViewModel.AddCard(_paymentInfo);
                }

                // A null or empty message means success. The form is then cleared and the spinners
                // go back to position 0, which the next CardValidate reports as a missing expiry
                // date.
                if(string.IsNullOrEmpty(errorMessage))
                {
                    spnCard.SetSelection(0);
                    etCardHolderName.Text = "";
                    etCardNumber.Text = "";
                    spnExpireMonth.SetSelection(0);
                    spnExpireYear.SetSelection(0);
                    etSecurityCode.Text = "";
                }
                else
                {
                    DialogHelper.ShowNormalDialog(Activity, errorMessage);
                }

                // Raised on both success and failure, so listeners tell the two apart by whether
                // the string is empty.
                OnCardSaved?.Invoke(null, errorMessage);
            }
            catch (Exception ex)
            {
                // Pairs with the earlier OnCardCallStarted so listeners are not left waiting when
                // the call throws.
                OnCardSaved?.Invoke(null, ex.Message);
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.SaveCard");
            }
        }

        /// <summary>
        /// Checks every rule instead of stopping at the first failure, so all bad fields are marked
        /// at once.
        /// </summary>
        private void CardValidate()
        {
            isAllInputValid = true;

            string cardHolder = etCardHolderName.Text;
            string cardNumber = etCardNumber.Text;
            string securityCode = etSecurityCode.Text;

            // Backgrounds are reset first so fields fixed since the last check lose their error
            // border.
            etCardHolderName.SetBackgroundResource(Resource.Drawable.et_board_bottom);
            etCardNumber.SetBackgroundResource(Resource.Drawable.et_board_bottom);
            etSecurityCode.SetBackgroundResource(Resource.Drawable.et_board_bottom);

            if (string.IsNullOrEmpty(cardHolder))
            {
                etCardHolderName.Error = "Enter card holder name";
                isAllInputValid = false;

                etCardHolderName.SetBackgroundResource(Resource.Drawable.et_border_errored);
            }

            if (string.IsNullOrEmpty(cardNumber))
            {
                etCardNumber.Error = "Enter card number";
                isAllInputValid = false;
                etCardNumber.SetBackgroundResource(Resource.Drawable.et_border_errored);
            }

            if (string.IsNullOrEmpty(securityCode))
            {
                etSecurityCode.Error = "Enter security code";
                isAllInputValid = false;
                etSecurityCode.SetBackgroundResource(Resource.Drawable.et_border_errored);
            }
            else
            {

                // Numbers starting with 34 or 37 need a security code of exactly four characters,
                // so "371…" with "123" fails. Other numbers accept any non-empty code. This rule
                // runs only when a code was entered.
                if (cardNumber.StartsWith("34") || cardNumber.StartsWith("37"))
                {
                    //AMEX
                    if (securityCode.Length != 4)
                    {
                        etSecurityCode.Error = "Wrong security code";
                        isAllInputValid = false;

                        etSecurityCode.SetBackgroundResource(Resource.Drawable.et_border_errored);
                    }
                }
            }



            // Position 0 counts as no selection, so the month and year lists are expected to start
            // with a placeholder item.
            if (spnExpireMonth.SelectedItemPosition == 0 || spnExpireYear.SelectedItemPosition == 0)
            {
                txtExpireDateError.Visibility = ViewStates.Visible;
                txtExpireDateError.Text = "Please select expiration date";
                isAllInputValid = false;

            }
        }

        /// <summary>
        /// On failure only the error dialog appears and OnCardDeleted is not raised, so listeners
        /// get OnCardCallStarted without a follow-up event.
        /// </summary>
        private async void DeleteCard()
        {
            try
            {
                OnCardCallStarted?.Invoke(null, "");
                await _accountViewModel.DeleteCard(_card);
                OnCardDeleted?.Invoke(null, "");
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.DeleteCard");
            }
        }


        /// <summary>
        /// Returns null when validation fails. It returns an empty request when the fragment's view
        /// is not visible, so validation is skipped for a hidden form. On an exception it returns
        /// the partly filled request after showing the dialog.
        /// </summary>
        public ProcessPaymentRequest GetPaymentInfo()
        {
            ProcessPaymentRequest parm = new ProcessPaymentRequest();
            try
            {
                if (View.Visibility == ViewStates.Visible)
                {
                    CardValidate();

                    if (!isAllInputValid)
                        return null;

                    parm.CreditCardName = etCardHolderName.Text;
                    parm.CreditCardNumber = etCardNumber.Text;
                    parm.CreditCardCvv2 = etSecurityCode.Text;
                    if (_paymentInfo != null)
                    {
                        // Positions are used without the bounds checks SaveCard applies. Month and
                        // year Values are parsed as integers, so a Value of "07" becomes 7, and a
                        // non-numeric placeholder throws into the catch block.
                        parm.CreditCardType = _paymentInfo.CreditCardTypes[spnCard.SelectedItemPosition].Value;
                        parm.CreditCardExpireMonth = int.Parse(_paymentInfo.ExpireMonths[spnExpireMonth.SelectedItemPosition].Value);
                        parm.CreditCardExpireYear = int.Parse(_paymentInfo.ExpireYears[spnExpireYear.SelectedItemPosition].Value);
                    }

                }
            }
            catch (Exception ex)
            {
                DialogHelper.ShowErrorDialog(Activity, Activity, ex, "NewCardFragment.GetPaymentInfo");
            }
            return parm;
        }
    }
}
