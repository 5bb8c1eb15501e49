using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Resources;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using ZalveLix.Foundation;
using ZalveLix.Foundation.AndroidTouch;
using ZalveLix.Foundation.Enums;
using ZalveLix.Models;
using ZalveLix.ViewModels.CloudPhone;
using ZalveLix.Views;
using ZalveLix.WindowViews;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace ZalveLix.ViewModels {
    public partial class VMediaChannelViewModel : ViewModelBase {
	     /// <summary>
	     /// Runs once per session: isWebRtcLog latches on the first call, so later candidate-pair
	     /// changes are not reported. A relay on either side is reported as type 1 and any other
	     /// pair as type 2, with a net type such as "host|relay".
	     /// </summary>
	     private void OnIceSelectedCandidatePairChanged((string localProto, int localPort, string localType, string remoteProto, int remotePort, string remoteType) status)
		{
			if (isWebRtcLog)
			{
				return;
			}
			isWebRtcLog = true;
			var strNetType = status.localType + "|" + status.remoteType;
			if (status.localType == "relay" || status.remoteType == "relay")
			{
				ReportCardLinkLog(WebRtcNetAnalysis?.OutIpPort ?? "", webRtcStartConnectedTime, 1, 1, strNetType);
			}
			else
			{
				ReportCardLinkLog(WebRtcNetAnalysis?.OutIpPort ?? "", webRtcStartConnectedTime, 2, 1, strNetType);
			}
		}

		/// <summary>
		/// Does nothing unless the native input method setting is on. The work is marshalled
		/// synchronously to the UI thread. On show, the flag is set before the context is created;
		/// on hide, the context is cleared before the input method is switched off.
		/// </summary>
		private void OnKeyboardShowOrHidden(bool showOrHidden)
		{
			if (!V.UserSettings.IsNativeInputMethod)
			{
				return;
			}
			View?.Dispatcher.Invoke(() =>
			{
				if (showOrHidden)
				{
					isKeyboard = true;
					GetIsNativeInputMethod(true);
					CreateContext("OnKeyboardShowOrHidden");
				}
				else
				{
					isKeyboard = false;
					ClearContext();
					GetIsNativeInputMethod(false);
				}
			});
		}

		/// <summary>
		/// A nonzero code drops the cached connect info so that Connect cannot reuse it. Stop runs
		/// on its own thread so the callback thread is not held by it. The 500 ms sleep is the only
		/// ordering between Stop and Connect, because nothing waits for that thread to finish.
		/// </summary>
		private void OnMediaStreamAuthResult(int code, string msg)
		{
			if (code != 0)
			{
				Phone.paasConnectInfo = null;
				new Thread(delegate()
				{
					mediaClient?.Stop();
				}).Start();
				Thread.Sleep(500);
				View?.Dispatcher.Invoke(delegate
				{
					Connect();
				});
			}
		}

		/// <summary>
		/// The download is started whether or not a View exists. The toast and the folder opening
		/// are queued on the UI thread, and the temp cutscreen folder is opened even when the code
		/// reports failure. The folder is created first if it is missing.
		/// </summary>
		private void OnMediaStreamScreenshotStatus(int code, string filePath)
		{
			Log.Information("OnMediaStreamScreenshotStatus {0} {1}", code, filePath);
			if (code == 0 && !string.IsNullOrWhiteSpace(filePath))
			{
				mediaClient?.DownloadFile(filePath, Phone?.diskName ?? "");
			}
			View?.Dispatcher.InvokeAsync(delegate
			{
				VToastBox.Show2(View, (code == 0) ? "截图成功" : "截图失败", 60.0, 170.0, 2000, (code == 0) ? VToastState.Success : VToastState.Warning);
				string folder = Path.Combine(Path.GetTempPath(), "cutscreen");
				if (!Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
				VWindowsApi.OpenFolderAndSelectItem(folder, "");
			});
		}

		/// <summary>
		/// The teardown runs on the UI thread. References are nulled after Dispose and
		/// DisconnectUnlock so that later null checks skip them.
		/// </summary>
		private void OnMediaStreamDisconnected()
		{
			View?.Dispatcher.Invoke(delegate
			{
				IsLoading = true;
				statusTimer.Stop();
				wsClient?.Dispose();
				wsClient = null;
				IsConnect = false;
				ErrorVisibility = Visibility.Visible;
				WebRtcVisibility = Visibility.Collapsed;
				video?.DisconnectUnlock();
				video = null;
				mediaClient?.Stop();
			});
		}

		/// <summary>
		/// A square frame (width == height) leaves currentVideoDirection unchanged.
		/// </summary>
		private void OnFrameResolution(int width, int height)
		{
			if (View == null || EmbedMediaControl == null)
			{
				return;
			}
			View.Dispatcher.Invoke(delegate
			{
				try
				{
					if (width > height)
					{
						currentVideoDirection = VScreenDirection.Horizontal;
					}
					else if (height > width)
					{
						currentVideoDirection = VScreenDirection.Vertical;
					}
					// Only a normal window whose direction disagrees with the video is resized,
					// and only when isRotation is off. The client area is swapped while the title
					// bar and toolbar stay on their own sides. For example, 400x800 with title 30
					// and toolbar 50 becomes 820x380.
					if (!isRotation && currentWindowDirection != currentVideoDirection && View.WindowState == WindowState.Normal)
					{
						double newWidth = View.Height - TitleBarHeight + ToolBarWidth;
						double newHeight = View.Width - ToolBarWidth + TitleBarHeight;
						View.Width = newWidth;
						View.Height = newHeight;
					}
					WebRtcRotation2();
					EmbedMediaControl.Width = double.NaN;
					EmbedMediaControl.Height = double.NaN;
					OnConnect();
				}
				catch (Exception ex)
				{
					Log.Error(ex, "OnFrameResolution {0}", Phone.diskName);
				}
			});
		}

		/// <summary>
		/// A maximized window always gets rotation 0, sent synchronously. Otherwise the rotation is
		/// sent from a background thread: 0 when the window and video directions match, 270 when
		/// they differ. rotationValue is assigned inline so it holds the last value sent. If the
		/// window direction is neither value, nothing is sent.
		/// </summary>
		private void WebRtcRotation2()
		{
			if (View?.WindowState == WindowState.Maximized)
			{
				mediaClient?.ScreenOrientation(rotationValue = 0);
				video?.SetVideoRotation(rotationValue = 0, "WebRtcRotation2");
			}
			else
			{
				new Thread(delegate()
				{
					if (currentWindowDirection == VScreenDirection.Vertical)
					{
						if (currentVideoDirection == VScreenDirection.Vertical)
						{
							mediaClient?.ScreenOrientation(rotationValue = 0);
							video?.SetVideoRotation(rotationValue = 0, "WebRtcRotation2");
						}
						else
						{
							mediaClient?.ScreenOrientation(rotationValue = 270);
							video?.SetVideoRotation(rotationValue = 270, "WebRtcRotation2");
						}
					}
					else if (currentWindowDirection == VScreenDirection.Horizontal)
					{
						if (currentVideoDirection == VScreenDirection.Horizontal)
						{
							mediaClient?.ScreenOrientation(rotationValue = 0);
							video?.SetVideoRotation(rotationValue = 0, "WebRtcRotation2");
						}
						else
						{
							mediaClient?.ScreenOrientation(rotationValue = 270);
							video?.SetVideoRotation(rotationValue = 270, "WebRtcRotation2");
						}
					}
				}).Start();
			}
		}

		/// <summary>
		/// Acts as a small press state machine. 513 starts a press, 512 counts only while pressed,
		/// and 514 ends a press. Any other code or out-of-order event returns without sending.
		/// touchCount changes only under virtual key mapping, so it stays balanced only if that
		/// setting is unchanged between the down and the up.
		/// </summary>
		private void OnMouseChanged(int type, int x, int y, int w, int h)
		{
			string data = "";
			if (isMouseDown && type == 512)
			{
				data = VVideoCommand.MouseMove(GetWebRtcToAndroidPoint(x, y, w, h), 99, touchCount);
			}
			else if (!isMouseDown && type == 513)
			{
				isMouseDown = true;
				if (V.UserSettings.IsVirtualKeyMapping)
				{
					Interlocked.Increment(ref touchCount);
				}
				data = VVideoCommand.MouseDown(GetWebRtcToAndroidPoint(x, y, w, h), 99, touchCount);
			}
			else
			{
				if (!isMouseDown || type != 514)
				{
					return;
				}
				isMouseDown = false;
				data = VVideoCommand.MouseUp(GetWebRtcToAndroidPoint(x, y, w, h), 99, touchCount);
				if (V.UserSettings.IsVirtualKeyMapping)
				{
					Interlocked.Decrement(ref touchCount);
				}
			}
			if (Phone.IsPaaS)
			{
				// The synchronized main window forwards the raw window coordinates to the group,
				// not the converted command in data.
				if (IsSynchronize && !IsSync && MultiWinMonitorViewModel.Self?.MainMediaSyncVM == this)
				{
					if (isMouseDown && type == 512)
					{
						mediaClient?.SendMultiTouchGroupControl(KeyTouch.ACTION_MOVE, x, y, w, h, 9999);
					}
					else if (type == 513 || type == 514)
					{
						mediaClient?.SendMultiTouchGroupControl((type == 513) ? KeyTouch.ACTION_DOWN : KeyTouch.ACTION_UP, x, y, w, h, 9999);
					}
				}
				else if (isMultiControl && mediaClient != null)
				{
					SendWsCommand(data);
				}
			}
			else if (V.UserSettings.IsVirtualKeyMapping || isMultiControl)
			{
				if (isMouseDown && type == 512)
				{
					SendWsCommand(data);
					if (isMultiControl)
					{
						MultiWinMonitorViewModel.AddPaasCommand(7, 0, null, KeyTouch.ACTION_MOVE, x, y, w, h, 9999);
					}
				}
				else if (type == 513 || type == 514)
				{
					SendWsCommand(data);
					if (isMultiControl)
					{
						MultiWinMonitorViewModel.AddPaasCommand(7, 0, null, (type == 513) ? KeyTouch.ACTION_DOWN : KeyTouch.ACTION_UP, x, y, w, h, 9999);
					}
				}
			}
		}

		/// <summary>
		/// The device size is swapped unless the video is vertical. For example, a 1080x1920
		/// resolution with horizontal video is passed as (1920, 1080).
		/// </summary>
		private Point GetWebRtcToAndroidPoint(double x, double y, double w, double h)
		{
			(int width, int height) size = ((currentVideoDirection != VScreenDirection.Vertical) ? (resolution.heigh, resolution.width) : (resolution.width, resolution.heigh));
			return WebRtcToAndroidPoint(new Point(x, y), size.width, size.height, w, h, currentVideoDirection, currentWindowDirection);
		}

		/// <summary>
		/// Timers and transports are stopped before their references are dropped, and the 100 ms
		/// delay separates this teardown from Connect. touchCount is reset so that no press from
		/// the old session carries over. The cleared Phone fields keep Connect from reusing the old
		/// session data.
		/// </summary>
		private async Task WebRtcReConnect(bool isDis = false)
		{
			statusTimer.Stop();
			webRtcConnectTimer?.Stop();
			wsClient?.Dispose();
			wsClient = null;
			video?.DisconnectUnlock();
			renderer?.Dispose();
			mediaClient?.Stop();
			touchCount = 0;
			IsConnect = false;
			await Task.Delay(100);
			if (isDis)
			{
				// The native window is hidden and shrunk to 1x1 before the control reference is
				// dropped.
				if (EmbedMediaControl != null)
				{
					PInvoke.ShowWindow((HWND)EmbedMediaControl.Handle, Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD.SW_HIDE);
					EmbedMediaControl.Width = 1.0;
					EmbedMediaControl.Height = 1.0;
				}
				EmbedMediaControl = null;
				Writeable = null;
			}
			ErrorVisibility = Visibility.Collapsed;
			IsLoading = true;
			video = null;
			mediaClient = null;
			Phone.sn = null;
			Phone.cardToken = "";
			Phone.webrtcNetworkAnalysis = "";
			Phone.WebRtcNetAnalysis = null;
			Phone.paasConnectInfo = null;
			Connect();
		}

		/// <summary>
		/// RTT is clamped to 999 before it is shown or stored, so 1500 becomes 999. Bands are below
		/// 50 low, below 200 medium, and otherwise high.
		/// </summary>
		private void OnWebRtcParams(WebRtcParams webRtcParams)
		{
			if (webRtcParams.CurrentRoundTripTime > 999)
			{
				webRtcParams.CurrentRoundTripTime = 999;
			}
			WebRtcLatencyState(webRtcParams);
			RtcParams = webRtcParams;
		}

		private void WebRtcLatencyState(WebRtcParams webRtcParams)
		{
			int currentRoundTripTime = webRtcParams.CurrentRoundTripTime;
			if (currentRoundTripTime < 50)
			{
				HighLatencyVisibile = Visibility.Collapsed;
				MediumLatencyVisibile = Visibility.Collapsed;
				LowLatencyVisibile = Visibility.Visible;
			}
			else if (currentRoundTripTime < 200)
			{
				HighLatencyVisibile = Visibility.Collapsed;
				MediumLatencyVisibile = Visibility.Visible;
				LowLatencyVisibile = Visibility.Collapsed;
			}
			else
			{
				HighLatencyVisibile = Visibility.Visible;
				MediumLatencyVisibile = Visibility.Collapsed;
				LowLatencyVisibile = Visibility.Collapsed;
			}
		}

		private void OnLatencyResult(int latency)
		{
			// The clamp does not change the band, because 999 is already high.
			if (latency >= 1000)
			{
				latency = 999;
			}
			if (latency < 50)
			{
				HighLatencyVisibile = Visibility.Collapsed;
				MediumLatencyVisibile = Visibility.Collapsed;
				LowLatencyVisibile = Visibility.Visible;
			}
			else if (latency < 200)
			{
				HighLatencyVisibile = Visibility.Collapsed;
				MediumLatencyVisibile = Visibility.Visible;
				LowLatencyVisibile = Visibility.Collapsed;
			}
			else
			{
				HighLatencyVisibile = Visibility.Visible;
				MediumLatencyVisibile = Visibility.Collapsed;
				LowLatencyVisibile = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Only one app message topic is handled. Any exception from parsing or closing is
		/// swallowed.
		/// </summary>
		private void OnSubscribeAppMessage(int code, string message, string appMessage)
		{
			if (!(appMessage == "com.ps.smart.sysc.devices"))
			{
				return;
			}
			try
			{
				if (message.Json<ApiResult>()?.type == "close_page")
				{
					Application.Current.Dispatcher.Invoke(Close);
				}
			}
			catch
			{
			}
		}

		private void OnIceConnectStatus(int state)
		{
			Log.Warning("{0} OnIceConnectStatus {1}", Phone.diskName, state);
			// Only states 4 and 6 tear the stream down; other states are only logged.
			if (state == 4 || state == 6)
			{
				OnMediaStreamDisconnected();
			}
		}

		private void OnAuthResult(int code, string msg)
		{
			// At most 3 reconnects are attempted while authReConnectCount is not reset. The task
			// from WebRtcReConnect is not awaited, so Invoke returns at its first await.
			if (code == 0 || authReConnectCount >= 3)
			{
				return;
			}
			authReConnectCount++;
			View?.Dispatcher.Invoke(() => WebRtcReConnect());
		}

		/// <summary>
		/// Leaving the view with the button held sends an up, so the device is not left with a held
		/// touch. touchCount is decremented after sending so the up carries the same id as its
		/// down.
		/// </summary>
		public void RgbMouseLeave(MouseEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Pressed)
			{
				FrameworkElement frameworkElement = (FrameworkElement)e.Source;
				Point position = e.GetPosition((FrameworkElement)e.Source);
				Point point = RbgToAndroidPoint(position, resolution.width, resolution.heigh, frameworkElement.ActualWidth, frameworkElement.ActualHeight, currentVideoDirection, currentWindowDirection);
				SendWsCommand(VVideoCommand.MouseUp(point, 99, touchCount));
				if (isMultiControl)
				{
					MultiWinMonitorViewModel.AddPaasCommand(7, 0, null, KeyTouch.ACTION_UP, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
				}
				else if (mediaClient != null && !IsSync)
				{
					mediaClient.SendMultiTouchGroupControl(KeyTouch.ACTION_UP, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
				}
				Interlocked.Decrement(ref touchCount);
			}
		}

		/// <summary>
		/// Moves are throttled. A move is dropped if less than 50 ms have passed since the last
		/// sent move, or if the pointer is closer than DistanceThreshold to the last sent point.
		/// Both are updated only when a move is sent.
		/// </summary>
		public void RgbMouseMove(MouseEventArgs e)
		{
			double CalculateDistance(Point p1, Point p2)
			{
				double dx = p2.X - p1.X;
				double dy = p2.Y - p1.Y;
				return Math.Sqrt(dx * dx + dy * dy);
			}
			if (e.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}
			FrameworkElement frameworkElement = (FrameworkElement)e.Source;
			Point position = e.GetPosition((FrameworkElement)e.Source);
			DateTime now = DateTime.Now;
			if ((now - lastRecordedTime).TotalMilliseconds < 50.0 || (lastMousePosition.HasValue && CalculateDistance(lastMousePosition.Value, position) < DistanceThreshold))
			{
				return;
			}
			{
				Point point = RbgToAndroidPoint(position, resolution.width, resolution.heigh, frameworkElement.ActualWidth, frameworkElement.ActualHeight, currentVideoDirection, currentWindowDirection);
				SendWsCommand(VVideoCommand.MouseMove(point, 99, touchCount));
				if (isMultiControl)
				{
					MultiWinMonitorViewModel.AddPaasCommand(7, 0, null, KeyTouch.ACTION_MOVE, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
				}
				else if (mediaClient != null && !IsSync)
				{
					mediaClient.SendMultiTouchGroupControl(KeyTouch.ACTION_MOVE, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
				}
				lastMousePosition = position;
				lastRecordedTime = now;
			}
		}

		public void RgbMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			if (e.LeftButton == MouseButtonState.Released)
			{
				FrameworkElement frameworkElement = (FrameworkElement)e.Source;
				Point position = e.GetPosition((FrameworkElement)e.Source);
				Point point = RbgToAndroidPoint(position, resolution.width, resolution.heigh, frameworkElement.ActualWidth, frameworkElement.ActualHeight, currentVideoDirection, currentWindowDirection);
				SendWsCommand(VVideoCommand.MouseUp(point, 99, touchCount));
				if (isMultiControl)
				{
					MultiWinMonitorViewModel.AddPaasCommand(7, 0, null, KeyTouch.ACTION_UP, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
				}
				else if (mediaClient != null && !IsSync)
				{
					mediaClient.SendMultiTouchGroupControl(KeyTouch.ACTION_UP, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
				}
				// Decremented after sending so the up carries the same id as its down.
				Interlocked.Decrement(ref touchCount);
			}
		}

		public void RgbMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			FrameworkElement frameworkElement = (FrameworkElement)e.Source;
			Point position = e.GetPosition((FrameworkElement)e.Source);
			Point point = RbgToAndroidPoint(position, resolution.width, resolution.heigh, frameworkElement.ActualWidth, frameworkElement.ActualHeight, currentVideoDirection, currentWindowDirection);
			// Incremented before sending, so the first press from 0 uses id 1.
			Interlocked.Increment(ref touchCount);
			SendWsCommand(VVideoCommand.MouseDown(point, 99, touchCount));
			if (isMultiControl)
			{
				MultiWinMonitorViewModel.AddPaasCommand(7, 0, null, KeyTouch.ACTION_DOWN, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
			}
			else if (mediaClient != null && !IsSync)
			{
				mediaClient.SendMultiTouchGroupControl(KeyTouch.ACTION_DOWN, (int)position.X, (int)position.Y, (int)frameworkElement.ActualWidth, (int)frameworkElement.ActualHeight, touchCount);
			}
		}

		private void WsDefinition(int inx)
		{
			// Index 3 maps to rate 4, 2 to 3, and 1 to 2; any other index also gets 4.
			int bitrate = inx switch
			{
				3 => 4, 
				2 => 3, 
				1 => 2, 
				_ => 4, 
			};
			renderer?.WebSocket.Rate(bitrate);
		}

		/// <summary>
		/// Converts view coordinates to device coordinates. Same vertical is plain scaling: aw 360,
		/// vw 1080 and x 180 give 540. Same horizontal is rotated: X comes from Y scaled by vh/ah,
		/// and Y = (aw - x)/aw*vw, so aw 800, x 200 and vw 1080 give 810. Any other direction pair
		/// returns (0, 0).
		/// </summary>
		private static Point RbgToAndroidPoint(Point point, int vw, int vh, double aw, double ah, VScreenDirection CurrentVideoDirection, VScreenDirection CurrentWindowDirection)
		{
			Point result = default(Point);
			if (CurrentVideoDirection == CurrentWindowDirection)
			{
				if (CurrentVideoDirection == VScreenDirection.Vertical)
				{
					result.X = point.X * 1.0 / aw * vw;
					result.Y = point.Y * 1.0 / ah * vh;
				}
				else
				{
					result.X = point.Y * 1.0 / ah * vh;
					result.Y = (aw - point.X) * 1.0 / aw * vw;
				}
			}
			else if (CurrentWindowDirection == VScreenDirection.Horizontal && CurrentVideoDirection == VScreenDirection.Vertical)
			{
				double temp = ah;
				ah = aw;
				aw = temp;
				result.X = point.X * 1.0 / ah * vw;
				result.Y = point.Y * 1.0 / aw * vh;
			}
			else if (CurrentWindowDirection == VScreenDirection.Vertical && CurrentVideoDirection == VScreenDirection.Horizontal)
			{
				result.X = point.Y * 1.0 / ah * vh;
				result.Y = (aw - point.X) * 1.0 / aw * vw;
			}
			return result;
		}

		/// <summary>
		/// Differs from RbgToAndroidPoint only when both directions are horizontal. There it scales
		/// without rotating, with X by vh/aw and Y by vw/ah.
		/// </summary>
		private static Point RbgToAndroidPoint2(Point point, int vw, int vh, double aw, double ah, VScreenDirection CurrentVideoDirection, VScreenDirection CurrentWindowDirection)
		{
			Point result = default(Point);
			if (CurrentVideoDirection == CurrentWindowDirection)
			{
				if (CurrentVideoDirection == VScreenDirection.Vertical)
				{
					result.X = point.X * 1.0 / aw * vw;
					result.Y = point.Y * 1.0 / ah * vh;
				}
				else
				{
					result.X = point.X * 1.0 / aw * vh;
					result.Y = point.Y * 1.0 / ah * vw;
				}
			}
			else if (CurrentWindowDirection == VScreenDirection.Horizontal && CurrentVideoDirection == VScreenDirection.Vertical)
			{
				double temp = ah;
				ah = aw;
				aw = temp;
				result.X = point.X * 1.0 / ah * vw;
				result.Y = point.Y * 1.0 / aw * vh;
			}
			else if (CurrentWindowDirection == VScreenDirection.Vertical && CurrentVideoDirection == VScreenDirection.Horizontal)
			{
				result.X = point.Y * 1.0 / ah * vh;
				result.Y = (aw - point.X) * 1.0 / aw * vw;
			}
			return result;
		}

		/// <summary>
		/// When the directions match, both orientations use plain scaling. The caller has already
		/// swapped vw and vh for horizontal video.
		/// </summary>
		private static Point WebRtcToAndroidPoint(Point point, int vw, int vh, double aw, double ah, VScreenDirection CurrentVideoDirection, VScreenDirection CurrentWindowDirection)
		{
			Point result = default(Point);
			if (CurrentVideoDirection == CurrentWindowDirection)
			{
				result.X = point.X * 1.0 / aw * vw;
				result.Y = point.Y * 1.0 / ah * vh;
			}
			else if (CurrentWindowDirection == VScreenDirection.Horizontal && CurrentVideoDirection == VScreenDirection.Vertical)
			{
				double temp = ah;
				ah = aw;
				aw = temp;
				result.X = point.X * 1.0 / ah * vw;
				result.Y = point.Y * 1.0 / aw * vh;
			}
			else if (CurrentWindowDirection == VScreenDirection.Vertical && CurrentVideoDirection == VScreenDirection.Horizontal)
			{
				result.X = point.Y * 1.0 / ah * vh;
				result.Y = (aw - point.X) * 1.0 / aw * vw;
			}
			return result;
		}

		private void CloudStreamWindow_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// The context is created only while _hwndSource is null. When it already exists, the
			// method returns without updating the composition window.
			if (View?.IsKeyboardFocused ?? false)
			{
				if (_hwndSource != null)
				{
					return;
				}
				_isUpdatingCompositionWindow = true;
				CreateContext("CloudStreamWindow_GotKeyboardFocus");
			}
			else
			{
				ClearContext();
				return;
			}
			UpdateCompositionWindow();
			_isUpdatingCompositionWindow = false;
		}

		public List<CloudPhoneModel> PhoneList { get; set; }

		private List<CloudPhoneModel>? GetLivePhoneList()
		{
			MultiWinMonitorViewModel self = MultiWinMonitorViewModel.Self;
			if (self == null)
			{
				return null;
			}
			// Entries with id -9999 or without a phone are excluded. An empty result is returned
			// as null, so callers check a single case.
			List<CloudPhoneModel>? list = self.PhoneItemList?.Where((MachineMonitorItemViewModel x) => x?.PhoneVM?.Phone != null && x.PhoneVM.Phone.id != -9999).Select((MachineMonitorItemViewModel x) => x.PhoneVM.Phone).ToList();
			if (list == null || list.Count <= 0)
			{
				return null;
			}
			return list;
		}

		private void ShowSwitchTip(string text)
		{
			IsMoreMenuPopup = false;
			IsSwitchPopup = true;
			SwitchText = text;
			if (View != null)
			{
				UpdateSwitchPopupPosition(View);
			}
		}

		public void PreviousPhone(MouseButtonEventArgs e)
		{
			e.Handled = true;
			IsMoreMenuPopup = false;
			if (isSwitching)
			{
				return;
			}
			List<CloudPhoneModel>? livePhoneList = GetLivePhoneList();
			if (livePhoneList == null)
			{
				ShowSwitchTip("没有上一个");
				return;
			}
			// If the current phone is not in the list, the switch goes to the first phone.
			// Otherwise the search walks backward past phones already open in a window.
			int index = livePhoneList.FindIndex((CloudPhoneModel x) => x.id == Phone.id);
			if (index >= 0 && livePhoneList.Count == 1)
			{
				ShowSwitchTip("没有其它云手机");
				return;
			}
			CloudPhoneModel p;
			if (index < 0)
			{
				p = livePhoneList[0];
			}
			else
			{
				if (index == 0)
				{
					ShowSwitchTip("当前为第一台云手机");
					return;
				}
				int target = index - 1;
				while (target >= 0 && V.OpenedWindows.ContainsKey(livePhoneList[target].id))
				{
					target--;
				}
				if (target < 0)
				{
					ShowSwitchTip("上一台已打开");
					return;
				}
				p = livePhoneList[target];
			}
			// isSwitching is set before the switch starts and is not cleared in this method.
			isSwitching = true;
			OnExternalPhoneSwitched(p);
		}

		public void NextPhone(MouseButtonEventArgs e)
		{
			e.Handled = true;
			IsMoreMenuPopup = false;
			if (isSwitching)
			{
				return;
			}
			List<CloudPhoneModel>? livePhoneList = GetLivePhoneList();
			if (livePhoneList == null)
			{
				ShowSwitchTip("没有下一个");
				return;
			}
			// If the current phone is not in the list, the switch goes to the first phone.
			// Otherwise the search walks forward past phones already open in a window.
			int index = livePhoneList.FindIndex((CloudPhoneModel x) => x.id == Phone.id);
			if (index >= 0 && livePhoneList.Count == 1)
			{
				ShowSwitchTip("没有其它云手机");
				return;
			}
			CloudPhoneModel p;
			if (index < 0)
			{
				p = livePhoneList[0];
			}
			else
			{
				if (index >= livePhoneList.Count - 1)
				{
					ShowSwitchTip("当前为最后一台云手机");
					return;
				}
				int target = index + 1;
				while (target < livePhoneList.Count && V.OpenedWindows.ContainsKey(livePhoneList[target].id))
				{
					target++;
				}
				if (target >= livePhoneList.Count)
				{
					ShowSwitchTip("下一台已打开");
					return;
				}
				p = livePhoneList[target];
			}
			isSwitching = true;
			OnExternalPhoneSwitched(p);
		}

		public void SwitchPopupClose()
		{
			if (View != null)
			{
				View.IsEnabled = true;
			}
			IsSwitchPopup = false;
		}

		public void More()
		{
			if (View == null)
			{
				return;
			}
			IsMoreMenuPopup = true;
		}

		private void AdjustMenuVisibility(bool isZoomOut)
		{
			// isAdjustMenu blocks re-entry while items are moved. The More button is shown only
			// when the popup holds items.
			if (View == null || isAdjustMenu)
			{
				return;
			}
			isAdjustMenu = true;
			double actualHeight = View.MenuContainerBorder.ActualHeight;
			if (isZoomOut)
			{
				MoveExcessItemsToPopup(actualHeight);
			}
			else
			{
				MoveItemsBackToMenu(actualHeight);
			}
			MoreMenuVisibility = ((View.MoreMenuContainer.Children.Count > 0) ? Visibility.Visible : Visibility.Collapsed);
			isAdjustMenu = false;
		}

		private void MoveExcessItemsToPopup(double availableHeight)
		{
			if (View == null)
			{
				return;
			}
			// The last menu item is moved into the popup at index 0 so that the popup keeps the
			// menu's order. This repeats until the menu fits the available height.
			while (CalculateTotalHeight(View.MenuContainer.Children) > availableHeight)
			{
				FrameworkElement item = (FrameworkElement)View.MenuContainer.Children[View.MenuContainer.Children.Count - 1];
				View.MenuContainer.Children.Remove(item);
				item.Margin = new Thickness(5.0, 5.0, 0.0, 0.0);
				View.MoreMenuContainer.Children.Insert(0, item);
			}
		}
    }
}
