/*
 * Runs a batch cloud-phone purchase screen: loads phone configurations and Android versions,
 * fetches the priced meals for the chosen configuration and version, and lets the user set a
 * quantity that selects a price tier and recomputes the total. Control flows Loaded →
 * MealInfo_Checked → LoadPhoneSetmeal → ItemMealMouseDown, and every quantity edit goes through
 * OnNumberTextChanged, which parses phoneCount, clamps it to the tier range, picks the tier in
 * MealBatchChange and reprices in SetPayMoney. The tier bounds, phoneCount and the chosen meal are
 * shared fields that these steps keep in step. BuyPhone then orders the chosen meal, count,
 * version and tier and hands the order to PaymentMode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using Serilog;
using ZalveLix.Business;
using ZalveLix.Common;
using ZalveLix.Foundation;
using ZalveLix.Foundation.Extensions;
using ZalveLix.Models;
using ZalveLix.WindowViews;
using static ZalveLix.Models.MealModel;

namespace ZalveLix.ViewModels.CloudPhone;

public partial class BuyBatchViewModel : ViewModelBase
{
	[ObservableProperty]
	private PaymentModeViewModel paymentMode = new PaymentModeViewModel();

	[ObservableProperty]
	private ObservableCollection<AndroidVersionViewModel> androidVersionList = new ObservableCollection<AndroidVersionViewModel>();

	[ObservableProperty]
	private string price = "￥0.0";

	[ObservableProperty]
	private string priceDiff = "￥0.0";

	[ObservableProperty]
	private bool buyEnabled;

	[ObservableProperty]
	private string buyText = "新增云手机";

	[ObservableProperty]
	private Visibility androidVersionVisibility = Visibility.Hidden;

	[ObservableProperty]
	private Visibility starCoinNotVisibility = Visibility.Hidden;

	[ObservableProperty]
	private string androidVersion = "10";

	[ObservableProperty]
	private string? labelTitleCopy;

	[ObservableProperty]
	private PhoneMealConfigure[] phoneMealList = Array.Empty<PhoneMealConfigure>();

	[ObservableProperty]
	private List<MealAddedService> menuAddedService = new List<MealAddedService>();

	[ObservableProperty]
	private List<MealInfo> mealList = new List<MealInfo>();

	[ObservableProperty]
	private ObservableCollection<MealBatchPurchaseModel>? mealBatchPurchaseModels = new ObservableCollection<MealBatchPurchaseModel>();

	/// <summary>
	/// Quantity as typed by the user; every change runs OnNumberTextChanged, which is the only
	/// place phoneCount is updated.
	/// </summary>
	[ObservableProperty]
	private string? numberText = "0";

	[ObservableProperty]
	private MealInfo? chooseSetMeal;

	[ObservableProperty]
	private MealBatchPurchaseModel? mealBatchPurchaseModel;

	[ObservableProperty]
	private Visibility mealBatchPurchaseVisibility = Visibility.Collapsed;

	private bool isLoaded;

	/// <summary>
	/// Phone configuration currently selected; its cloudSetMealType is reused when the Android
	/// version changes and when ordering.
	/// </summary>
	private PhoneMealConfigure? mealIconInfoModel;

	private bool isCardIdleQuantity;

	/// <summary>
	/// Parsed from NumberText, and 0 when the text is not a number.
	/// </summary>
	private int phoneCount;

	/// <summary>
	/// While true, MealCount_Checked leaves NumberText alone, so a tier chosen from the typed count
	/// does not overwrite what the user typed.
	/// </summary>
	private bool isNumberChanged;

	/// <summary>
	/// Lowest startInterval over the current meal's tiers.
	/// </summary>
	private int mealBatchPurchaseMin;

	/// <summary>
	/// Highest endInterval minus one, because tier ends are exclusive: tiers [1,10) and [10,50)
	/// give a minimum of 1 and a maximum of 49.
	/// </summary>
	private int mealBatchPurchaseMax;

	public static BuyBatchViewModel? Self { get; private set; }

	public BuyBatchViewModel()
	{
		// Holds the most recently constructed instance.
		Self = this;
	}

	public void Unloaded()
	{
		isLoaded = false;
	}

	public async void Loaded()
	{
		isLoaded = true;
		// Changing the payment mode reprices, because Price is shown in currency or in star coins.
		PaymentMode.PayModeChange = delegate
		{
			SetPayMoney();
		};
		try
		{
			MealListModel? dataResult = (await VLogic.GetMealList(true))?.As<MealListModel>("data");
			AndroidVersionList = dataResult?.androidVersionList?.Select((string x) => new AndroidVersionViewModel(x)).ToObservableCollection() ?? new ObservableCollection<AndroidVersionViewModel>();
			if (AndroidVersionList.Any())
			{
				AndroidVersionList[0].IsChecked = true;
			}
			if (dataResult?.phoneMealConfigureList?.Length > 0)
			{
				PhoneMealList = dataResult.phoneMealConfigureList;
			}
			if (PhoneMealList.Length != 0)
			{
				PhoneMealList[0].IsSelected = true;
				// Selecting the first configuration starts the chain that loads its meals and sets
				// a price; any failure while loading is swallowed.
				MealInfo_Checked(PhoneMealList[0]);
			}
		}
		catch (Exception x2)
		{
			_ = x2;
		}
	}

	public void MealInfo_Checked(PhoneMealConfigure mealInfo)
	{
		mealIconInfoModel = mealInfo;
		Price = "￥0.0";
		BuyEnabled = false;
		ChooseSetMeal = null;
		// The version selector is shown only when the configuration offers more than one version;
		// the first of those left visible becomes the checked one, and First throws if none is
		// visible.
		if (mealInfo.androidVersion?.Length > 1 && AndroidVersionList.Count > 0)
		{
			AndroidVersionVisibility = Visibility.Visible;
			AndroidVersionList.ProcessItems(mealInfo.androidVersion, (AndroidVersionViewModel p) => p.Version, delegate(AndroidVersionViewModel p)
			{
				p.Visible = Visibility.Visible;
			}, delegate(AndroidVersionViewModel p)
			{
				p.Visible = Visibility.Collapsed;
			});
			AndroidVersionViewModel vm = AndroidVersionList.First((AndroidVersionViewModel x) => x.Visible == Visibility.Visible);
			vm.IsChecked = true;
			AndroidVersion = vm.Version;
		}
		else if (mealInfo.androidVersion?.Length == 1)
		{
			AndroidVersionVisibility = Visibility.Collapsed;
			VStatic.ForEach(AndroidVersionList, delegate(AndroidVersionViewModel x)
			{
				x.Visible = Visibility.Collapsed;
			});
			AndroidVersion = mealInfo.androidVersion[0];
		}
		else
		{
			AndroidVersionVisibility = Visibility.Collapsed;
			VStatic.ForEach(AndroidVersionList, delegate(AndroidVersionViewModel x)
			{
				x.Visible = Visibility.Collapsed;
			});
			// A configuration that lists no versions falls back to version 10.
			AndroidVersion = "10";
		}
		LoadPhoneSetmeal(mealInfo.cloudSetMealType);
	}

	private async void LoadPhoneSetmeal(string? typ)
	{
		try
		{
			// Clears every previous meal, tier and price before the request, so the screen stays
			// empty when no meals come back.
			isCardIdleQuantity = true;
			MealModel? resultModel = (await VLogic.GetBatchMealRulesInfo(typ, 1, AndroidVersion, "ORDINARY"))?.As();
			List<MealInfo> mealInfoList = resultModel?.list ?? new List<MealInfo>();
			MealList = new List<MealInfo>();
			PriceDiff = (Price = "0.0");
			ChooseSetMeal = null;
			MealBatchPurchaseModel = null;
			if (mealInfoList.Count == 0)
			{
				MealBatchPurchaseVisibility = Visibility.Collapsed;
				return;
			}
			LabelTitleCopy = resultModel?.labelTitleCopy;
			if (resultModel?.menuAddedService != null)
			{
				try
				{
					foreach (MealAddedService menuTemp in resultModel.menuAddedService)
					{
						try
						{
							// Service icons are cached in the temp folder under their fileId, so
							// each icon is downloaded only once; a failed icon is skipped and the
							// others still load.
							string tempFile = Path.Combine(Path.GetTempPath() ?? "", menuTemp.fileId + ".png");
							if (!File.Exists(tempFile))
							{
								using Stream s = await Http.DownloadAsStreamAsync(VLogic.FileCenterDirectUrl(menuTemp.fileId), HttpMethod.Get);
								if (s == null)
								{
									continue;
								}
								using FileStream f = new FileStream(tempFile, FileMode.OpenOrCreate);
								await s.CopyToAsync(f);
							}
							menuTemp.fileUrl = new BitmapImage(new Uri(tempFile));
						}
						catch
						{
						}
					}
					MenuAddedService = resultModel.menuAddedService;
				}
				catch (Exception x)
				{
					Log.Error(x, "ZalveLix");
				}
			}
			else
			{
				MenuAddedService = new List<MealAddedService>();
			}
			// BatchActualPrice starts at the list price and is replaced by a tier's intervalPrice
			// once a tier is chosen.
			mealInfoList.ForEach(x => x.BatchActualPrice = x.actualPrice);
			mealInfoList[0].IsSelected = true;
			MealList = resultModel?.list ?? new List<MealInfo>();
			// Selecting the first meal sets up its tiers, quantity and price.
			ItemMealMouseDown(mealInfoList[0]);
		}
		catch (Exception ex)
		{
			Log.Error(ex, "LoadPhoneSetmeal");
		}
	}

	public void AndroidVersion_Checked(AndroidVersionViewModel vm)
	{
		AndroidVersion = vm.Version;
		if (!string.IsNullOrWhiteSpace(mealIconInfoModel?.cloudSetMealType))
		{
			LoadPhoneSetmeal(mealIconInfoModel.cloudSetMealType);
		}
	}

	public void ItemMealMouseDown(MealInfo meal)
	{
		// Restores the previously chosen meal's price and clears its tier selection, so switching
		// back to it later does not keep a stale tier price.
		if (ChooseSetMeal != null)
		{
			ChooseSetMeal.BatchActualPrice = ChooseSetMeal.actualPrice;
			ObservableCollection<MealBatchPurchaseModel>? batchPurchaseList2 = ChooseSetMeal.batchPurchaseList;
			if (batchPurchaseList2 != null)
			{
				VStatic.ForEach(batchPurchaseList2, delegate(MealBatchPurchaseModel x)
				{
					x.Selected = false;
				});
			}
		}
		ChooseSetMeal = meal;
		if (meal.batchPurchaseList?.Count > 0)
		{
			MealBatchPurchaseVisibility = Visibility.Visible;
			MealBatchPurchaseModel = null;
			MealBatchPurchaseModels = meal.batchPurchaseList;
			mealBatchPurchaseMin = MealBatchPurchaseModels.Min((MealBatchPurchaseModel x) => x.startInterval);
			mealBatchPurchaseMax = MealBatchPurchaseModels.Max((MealBatchPurchaseModel x) => x.endInterval) - 1;
			// If the current count differs from the first tier's start, rewriting NumberText runs
			// OnNumberTextChanged, which picks the tier; otherwise the first tier is selected here
			// with that count (0 if the text was not a number).
			if (int.TryParse(NumberText, out var c) && c != MealBatchPurchaseModels[0].startInterval)
			{
				NumberText = $"{MealBatchPurchaseModels[0].startInterval}";
			}
			else
			{
				MealBatchPurchaseModel = MealBatchPurchaseModels[0];
				MealBatchPurchaseModels[0].Count = c;
				MealBatchPurchaseModels[0].Selected = true;
			}
			if (MealBatchPurchaseModel != null)
			{
				meal.BatchActualPrice = MealBatchPurchaseModel.intervalPrice;
			}
		}
		else
		{
			MealBatchPurchaseVisibility = Visibility.Collapsed;
			MealBatchPurchaseModels = new ObservableCollection<MealBatchPurchaseModel>();
			MealBatchPurchaseModel = null;
			NumberText = "0";
			BuyEnabled = meal.phoneRemainQuantity != 0;
		}
		// Payment types default to wxPay when the meal lists none.
		PaymentMode.PaySupportType = meal.paySupportTypeList ?? "wxPay";
		SetPayMoney();
	}

	private void MealBatchChange()
	{
		// A count still inside the current tier only updates that tier's Count; tier ranges are
		// [startInterval, endInterval).
		if (MealBatchPurchaseModel != null && MealBatchPurchaseModel.startInterval <= phoneCount && phoneCount < MealBatchPurchaseModel.endInterval)
		{
			MealBatchPurchaseModel.Count = phoneCount;
			return;
		}
		// Otherwise the tier containing the count is looked up; counts below the minimum map to
		// the first tier, counts above the maximum to the last, and a count that falls in no tier
		// also maps to the first.
		MealBatchPurchaseModel = MealBatchPurchaseModels.FirstOrDefault((MealBatchPurchaseModel x) => x.startInterval <= phoneCount && phoneCount < x.endInterval);
		if (phoneCount < mealBatchPurchaseMin)
		{
			MealBatchPurchaseModel = MealBatchPurchaseModels.First();
			MealBatchPurchaseModel.Count = MealBatchPurchaseModel.startInterval;
			MealBatchPurchaseModel.Selected = true;
			if (phoneCount >= mealBatchPurchaseMin)
			{
				NumberText = $"{MealBatchPurchaseModel.startInterval}";
			}
		}
		else if (phoneCount > mealBatchPurchaseMax)
		{
			MealBatchPurchaseModel = MealBatchPurchaseModels.Last();
			MealBatchPurchaseModel.Count = MealBatchPurchaseModel.startInterval;
			MealBatchPurchaseModel.Selected = true;
			if (phoneCount >= mealBatchPurchaseMin)
			{
				NumberText = $"{MealBatchPurchaseModel.startInterval}";
			}
		}
		else if (MealBatchPurchaseModel == null)
		{
			MealBatchPurchaseModel = MealBatchPurchaseModels[0];
			MealBatchPurchaseModel.Count = MealBatchPurchaseModel.startInterval;
			MealBatchPurchaseModel.Selected = true;
			if (phoneCount >= mealBatchPurchaseMin)
			{
				NumberText = $"{MealBatchPurchaseModel.startInterval}";
			}
		}
		else
		{
			isNumberChanged = true;
			MealBatchPurchaseModel.Count = phoneCount;
			MealBatchPurchaseModel.Selected = true;
			isNumberChanged = false;
		}
	}

	private void SetPayMoney()
	{
		decimal actualPrice = ChooseSetMeal?.BatchActualPrice ?? 0m;
		decimal originalPrice = ChooseSetMeal?.actualPrice ?? 0m;
		if (ChooseSetMeal != null)
		{
			// Up to remainQuantity phones use the meal price and the rest use originalPrice. For
			// example, with remainQuantity 3, count 5, meal price 8 and originalPrice 12, the
			// total is 3×8 + 2×12 = 48.
			if (ChooseSetMeal.remainQuantity > 0 && phoneCount > ChooseSetMeal.remainQuantity)
			{
				int cloudPhoneCount = phoneCount - ChooseSetMeal.remainQuantity;
				decimal giftPhonePrice = (decimal)ChooseSetMeal.remainQuantity * actualPrice;
				decimal cloudPhonePrice = (decimal)cloudPhoneCount * ChooseSetMeal.originalPrice.ToDecimal();
				actualPrice = giftPhonePrice + cloudPhonePrice;
			}
			else
			{
				actualPrice = (decimal)phoneCount * actualPrice;
			}
		}
		// Saving shown is the meal's actualPrice times the count minus the computed total; with
		// actualPrice 10 and the total of 48 above, that is 50 − 48 = 2.
		decimal dif = originalPrice * (decimal)phoneCount - actualPrice;
		PriceDiff = V.Round(dif, "0.00") ?? "";
		BuyEnabled = actualPrice > 0m;
		if (PaymentMode.IsStarCoin)
		{
			// Star coins are ten per currency unit and truncated to whole coins; a total of 48
			// shows as 480, and the shortfall notice appears when the balance is below that.
			decimal starCoinPrice = actualPrice * 10m;
			Price = $"{(int)starCoinPrice}星币";
			if ((decimal)PaymentMode.StarCoins < starCoinPrice)
			{
				StarCoinNotVisibility = Visibility.Visible;
			}
			else
			{
				StarCoinNotVisibility = Visibility.Collapsed;
			}
		}
		else
		{
			Price = V.Round(actualPrice, "0.00") ?? "";
		}
	}

	public void MealCount_Checked(MealBatchPurchaseModel? model)
	{
		MealBatchPurchaseModel = model;
		if (MealBatchPurchaseModel != null)
		{
			// Choosing a tier prices the meal at that tier and resets the count to the tier's
			// start, unless the tier was picked from a typed count.
			ChooseSetMeal.BatchActualPrice = MealBatchPurchaseModel.intervalPrice;
			MealBatchPurchaseModel.Count = MealBatchPurchaseModel.startInterval;
			if (!isNumberChanged)
			{
				NumberText = $"{MealBatchPurchaseModel.startInterval}";
			}
		}
	}

	public void NumberUp()
	{
		int.TryParse(NumberText, out var v);
		// Lowers the count by one, never below the smallest tier start.
		if (v > mealBatchPurchaseMin)
		{
			NumberText = (v - 1).ToString();
		}
	}

	public void NumberDown()
	{
		// Raises the count by one up to the tier maximum; a count beyond it shows a toast instead,
		// and 9999 is left unchanged.
		if (!int.TryParse(NumberText, out var v) || v == 9999)
		{
			return;
		}
		int n = v + 1;
		if (n <= mealBatchPurchaseMax)
		{
			NumberText = $"{n}";
		}
		else
		{
			VToastViewModel.Show($"一次性购买{n}台，请联系客服");
		}
	}

	public void Number_PreviewTextInput(TextCompositionEventArgs e)
	{
		// Blocks non-digit input, and a leading 0 when the box is empty.
		if (!e.Text.IsNumber())
		{
			e.Handled = true;
		}
		if (NumberText?.Length == 0 && e.Text == "0")
		{
			e.Handled = true;
		}
	}

	public void Number_PreviewKeyDown(KeyEventArgs e)
	{
		if (e.Key == Key.Space)
		{
			e.Handled = true;
		}
	}

	public void TextBox_LostFocus(RoutedEventArgs e)
	{
		// On leaving the box, a count below the minimum is raised to the minimum.
		if (phoneCount < mealBatchPurchaseMin)
		{
			NumberText = $"{mealBatchPurchaseMin}";
		}
	}

	public void StarConinBuy()
	{
	}

	public async void BuyPhone()
	{
		if (!isCardIdleQuantity)
		{
			VDialogBox.Show("套餐火爆已被抢光，选其他套餐吧");
			return;
		}
		// The button stays disabled while the order request runs.
		BuyEnabled = false;
		try
		{
			ApiResult? buyResult = await VLogic.CloudPhoneOrder(ChooseSetMeal.id, 1, mealIconInfoModel.cloudSetMealType, phoneCount, "", 0, 0, 0L, "", "0", AndroidVersion, MealBatchPurchaseModel?.id);
			if (buyResult?.IsSuccess != true)
			{
				// Status 4406 also relabels the buy button as sold out.
				if (buyResult?.status == 4406)
				{
					BuyText = "已售罄";
				}
				VToastBox.ShowWarning(buyResult?.msg ?? "已售罄");
				return;
			}
			OrderModel? orderModel = buyResult.As<OrderModel>("data");
			if (orderModel == null)
			{
				VToastBox.ShowError("订单创建失败");
				return;
			}
			// The two Run lists are the step labels passed for the confirm and result stages;
			// their first entry navigates back to the buy page.
			PaymentMode.ToResult(orderModel, 0, new List<Run>(2)
			{
				UINav.RunText("购买", delegate
				{
					V.MainWindow.VM.ToBuy();
				}),
				UINav.RunText("确认支付")
			}, new List<Run>(2)
			{
				UINav.RunText("购买", delegate
				{
					V.MainWindow.VM.ToBuy();
				}),
				UINav.RunText("支付结果")
			});
		}
		catch (Exception x)
		{
			Log.Error(x, "ZalveLix");
		}
		BuyEnabled = true;
	}

	partial void OnNumberTextChanged(string? value)
	{
		int.TryParse(value, out phoneCount);
		if (chooseSetMeal == null)
		{
			return;
		}
		// Setting NumberText inside this handler runs it again with the new text: for example, 60
		// with a maximum of 49 becomes "49", and "05" becomes "5", and each rerun takes the
		// matching branch.
		if (phoneCount <= 0)
		{
			BuyEnabled = false;
		}
		else if (phoneCount < mealBatchPurchaseMin)
		{
			// A count below the minimum keeps buying disabled and moves the selection to the first
			// tier without letting the tier selection rewrite the text.
			isNumberChanged = true;
			BuyEnabled = false;
			MealBatchChange();
			isNumberChanged = false;
		}
		else if (phoneCount > mealBatchPurchaseMax)
		{
			NumberText = $"{mealBatchPurchaseMax}";
		}
		else if (value.StartsWith("0"))
		{
			NumberText = phoneCount.ToString();
		}
		else
		{
			BuyEnabled = true;
			MealBatchChange();
			SetPayMoney();
		}
	}
}
