/*
 * Forwards PowerPoint application events to a separately loaded component reached through
 * Adapter.Instance.Remote, passing each event's COM object as a raw IUnknown pointer. Startup
 * attaches the host event handlers, creates the update manager, starts a watcher on the adapter's
 * install folder and sets up the adaptee if one is already present. Shutdown tells the remote side
 * to shut down and then unloads it. When files in that folder change or appear, the remote side is
 * recomposed and the setup check is posted back through an AsyncOperation captured at startup.
 * Handler exceptions are traced rather than rethrown.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading.Tasks;
using Microsoft.Office.Tools;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using JalvoRio.ErrorHandler;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace JalvoRio.PowerPointAddIn
{
	[PermissionSet(SecurityAction.Demand, Name = "FullTrust"), StartupObjectAttribute(0)]
	public sealed partial class ThisAddIn : AddInBase
	{
		/// <summary>
		/// Raised with true when a slide show begins and false when it ends; the update manager
		/// subscribes during startup, before any slide-show event can arrive.
		/// </summary>
		public event EventHandler<PresentingEventArgs> Presenting;

		/// <summary>
		/// Captures the synchronization context that is current during startup, so ReloadBinaries
		/// can run CheckAdapterState there instead of on the watcher's thread.
		/// </summary>
		private AsyncOperation asyncRestart;

		private AutoUpdateManager autoUpdateManager;

		/// <summary>
		/// Raises ReloadBinaries for every Changed or Created event in the adapter's install path.
		/// </summary>
		private FileSystemWatcher binariesWatcher;

		private void Application_SlideSelectionChanged(PowerPoint.SlideRange SlideRange)
		{
			try
			{
				// GetIUnknownForObject adds a reference to the pointer it returns; the Release
				// after the remote call returns balances that reference. The other handlers follow
				// the same pattern.
				IntPtr unk = Marshal.GetIUnknownForObject(SlideRange);
				Adapter.Instance.Remote.SlideSelectionChanged(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_PresentationNewSlide(PowerPoint.Slide slide)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(slide);
				Adapter.Instance.Remote.PresentationNewSlide(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void ThisAddIn_Startup(object sender, EventArgs e)
		{
			try
			{
				// Handlers are attached before the adaptee is set up, so events arriving before
				// setup are still forwarded to Remote.
				Application.SlideSelectionChanged += Application_SlideSelectionChanged;
				Application.PresentationNewSlide += Application_PresentationNewSlide;
				Application.AfterNewPresentation += Application_AfterNewPresentation;
				Application.AfterPresentationOpen += Application_AfterPresentationOpen;
				Application.PresentationOpen += Application_PresentationOpen;
				Application.NewPresentation += Application_NewPresentation;
				Application.ProtectedViewWindowOpen += Application_ProtectedPresentationOpen;
				Application.PresentationBeforeSave += Application_PresentationBeforeSave;
				Application.PresentationClose += Application_PresentationClose;
				Application.PresentationCloseFinal += Application_PresentationCloseFinal;
				Application.SlideShowBegin += Application_SlideShowBegin;
				Application.SlideShowEnd += Application_SlideShowEnd;
				Application.SlideShowNextSlide += Application_SlideShowNextSlide;

				autoUpdateManager = new AutoUpdateManager();
				Presenting += autoUpdateManager.Presenting;
				asyncRestart = AsyncOperationManager.CreateOperation(null);
				// Faulted tasks whose exceptions are never read end up in
				// TaskScheduler_UnobservedTaskException.
				TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

				// Changed binaries in the folder the adaptee was loaded from are recomposed.
				binariesWatcher = new FileSystemWatcher(Adapter.Instance.InstallPath);
				binariesWatcher.Changed += ReloadBinaries;
				binariesWatcher.Created += ReloadBinaries;
				binariesWatcher.EnableRaisingEvents = true;
				// Sets up the adaptee now if one is already loaded; ReloadBinaries repeats this
				// check after each recompose.
				CheckAdapterState();
				MessageFilter.Register();
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void ThisAddIn_Shutdown(object sender, EventArgs e)
		{
			try
			{
				Trace.TraceInformation("Shutdown - unloading the appdomain");
				// Remote.Shutdown runs before UnLoad, while the remote side can still be reached.
				Adapter.Instance.Remote.Shutdown();
				Adapter.Instance.UnLoad();
				Trace.Flush();
				Trace.Close();
				MessageFilter.Revoke();
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_AfterNewPresentation(PowerPoint.Presentation pres)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(pres);
				Adapter.Instance.Remote.AfterNewPresentation(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_AfterPresentationOpen(PowerPoint.Presentation pres)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(pres);
				Adapter.Instance.Remote.AfterPresentationOpen(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_PresentationOpen(PowerPoint.Presentation pres)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(pres);
				Adapter.Instance.Remote.Open(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_NewPresentation(PowerPoint.Presentation pres)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(pres);
				Adapter.Instance.Remote.NewPresentation(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_ProtectedPresentationOpen(PowerPoint.ProtectedViewWindow Win)
		{
			try
			{
				// A protected-view window is reported through the same Open call as a normal open,
				// using the window's presentation.
				IntPtr unk = Marshal.GetIUnknownForObject(Win.Presentation);
				Adapter.Instance.Remote.Open(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		/// <summary>
		/// Cancel is never assigned, so the save goes ahead whatever Remote.Save does.
		/// </summary>
		private void Application_PresentationBeforeSave(PowerPoint.Presentation Pres, ref bool Cancel)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(Pres);
				Adapter.Instance.Remote.Save(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_PresentationClose(PowerPoint.Presentation pres)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(pres);
				Adapter.Instance.Remote.PresentationClose(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_PresentationCloseFinal(PowerPoint.Presentation pres)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(pres);
				Adapter.Instance.Remote.PresentationCloseFinal(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_SlideShowBegin(PowerPoint.SlideShowWindow wn)
		{
			try
			{
				// Subscribers hear about the show before the remote side is told.
				Presenting(this, new PresentingEventArgs
				{
					Presenting = true
				});
				IntPtr unk = Marshal.GetIUnknownForObject(wn);
				Adapter.Instance.Remote.Begin(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_SlideShowEnd(PowerPoint.Presentation pres)
		{
			try
			{
				Presenting(this, new PresentingEventArgs
				{
					Presenting = false
				});
				IntPtr unk = Marshal.GetIUnknownForObject(pres);
				Adapter.Instance.Remote.End(unk, false);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void Application_SlideShowNextSlide(PowerPoint.SlideShowWindow wn)
		{
			try
			{
				IntPtr unk = Marshal.GetIUnknownForObject(wn);
				Adapter.Instance.Remote.Next(unk);
				Marshal.Release(unk);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
		}

		private void setupAdaptee()
		{
			Trace.TraceInformation("Setup adaptee");
			// Three pointers are taken first and released only after all the remote calls. Setup
			// receives the add-in and ribbon, the proxy settings follow, and Startup receives the
			// application last.
			IntPtr applicationUnk = Marshal.GetIUnknownForObject(Globals.ThisAddIn.Application);
			IntPtr addInUnk = Marshal.GetIUnknownForObject(this);
			IntPtr ribbonUnk = Marshal.GetIUnknownForObject(Ribbon.Instance);
			Adapter.Instance.Remote.Setup(addInUnk, ribbonUnk);
			Adapter.Instance.Remote.SetProxy(Properties.Settings.Default.proxy_host, Properties.Settings.Default.proxy_port, Properties.Settings.Default.proxy_username, Properties.Settings.Default.proxy_password);
			Adapter.Instance.Remote.Startup(applicationUnk);
			Marshal.Release(applicationUnk);
			Marshal.Release(addInUnk);
			Marshal.Release(ribbonUnk);
		}

		private void ReloadBinaries(object o, EventArgs a)
		{
			Trace.TraceInformation("Reload assembly directory");
			// With no remote there is nothing to recompose, so the method returns before anything
			// is posted.
			if (Adapter.Instance.Remote == null)
			{
				return;
			}
			Adapter.Instance.Remote.RecomposeAdaptee();
			// Watcher events arrive on a separate thread; Post queues CheckAdapterState on the
			// context captured at startup.
			asyncRestart.Post(delegate (object oArg)
			{
				CheckAdapterState();
			}, EventArgs.Empty);
		}

		public void CheckAdapterState()
		{
			// Only when the remote reports an adaptee is setup run and the update control shown;
			// otherwise the ribbon is left as it was.
			if (Adapter.Instance.Remote.hasAdaptee)
			{
				setupAdaptee();
				try
				{
					Ribbon.Instance.Set("#update.visible", true);
					Ribbon.Instance.Set("#update.enabled", true);
					Ribbon.Instance.Set("#update.label", "Update");
				}
				catch
				{
				}
			}
		}

		protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
		{
			// Returns the shared ribbon instance, which is the same object whose pointer
			// setupAdaptee passes to the remote side.
			return Ribbon.Instance;
		}

		private void InternalStartup()
		{
			// Called by FinishInitialization before OnStartup, so both handlers are attached
			// before Startup is raised.
			base.Startup += new EventHandler(ThisAddIn_Startup);
			base.Shutdown += new EventHandler(ThisAddIn_Shutdown);
		}

		private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
		{
			// Marking the exception observed stops it from being escalated by the runtime. Each
			// inner exception is then handled on its own, with a null second argument.
			e.SetObserved();
			e.Exception.InnerExceptions.ToList().ForEach(delegate (Exception innerEx)
			{
				GardaTro.HandleUnexpectedException(innerEx, null);
			});
		}
	}
}
