/*
 * Detects a device by opening the front camera behind a collapsed viewfinder and asking it for one
 * vendor property. StartChecking stores the panel and callback in static fields and attaches the
 * camera; once the camera raises Initialized, the property lookup decides the result, the camera
 * and viewfinder are released on the panel's dispatcher, and the callback receives true or false.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone;

namespace ObneTra
{
    #region ENUM

    #endregion

    #region DELEGATES
    public delegate void OnCheckIfLGDevice(bool result);
    #endregion
    
    #region MAIN_METHOD_CLASS
    public class CheckIfLGDevice
    {
        
        #region DECLARATION
        /// <summary>
        /// These static fields hold the state of one check at a time, so a second StartChecking
        /// before cleanup overwrites them.
        /// </summary>
        private static Microsoft.Phone.Camera cam;
        private static Microsoft.Phone.CameraVisualizer viewfinder;
        private static Panel mainpanel;

        private static OnCheckIfLGDevice OnCheckResult;
        #endregion

        #region METHODS
        public static void StartChecking(Panel panel, OnCheckIfLGDevice OnCheckResultFunc)
        {
            mainpanel = panel;
            OnCheckResult = OnCheckResultFunc;

            // The viewfinder is added collapsed, so the camera gets a source without anything
            // showing on screen.
            viewfinder = new Microsoft.Phone.CameraVisualizer();
            viewfinder.Visibility = Visibility.Collapsed;
            mainpanel.Children.Add(viewfinder);
            


            var cameraSource = CameraSource.FrontCamera;
            cam = new Microsoft.Phone.PhotoCamera(cameraSource);
            (cam as Microsoft.Phone.PhotoCamera).Initialized += new EventHandler(OnCameraInitialized);

            viewfinder.SetSource(cam);
        }

        static void OnCameraInitialized(Object sender, EventArgs args)
        {
            


            // The result depends only on whether the lookup throws; the returned value itself is
            // ignored.
            bool rsl = false;

            try
            {
                Guid lgguid = new Guid("E9B45C5F-236F-4553-BDD1-D675857B608A");
                var customProperty = cam.GetCustomProperty(lgguid);
                rsl = true;
            }
            catch (Exception)
            {
                rsl = false;
            }
            finally
            {
                // Cleanup is queued on the dispatcher, so it may run after the callback below has
                // already fired.
                mainpanel.Dispatcher.BeginInvoke(() =>
                {
                    cam.Dispose();
                    cam = null;
                    mainpanel.Children.Remove(viewfinder);
                    viewfinder = null;
                    mainpanel = null;
                });
            }


            if (OnCheckResult != null)
            {
                OnCheckResult(rsl);
            }
        }
        #endregion
    }
    #endregion



}
