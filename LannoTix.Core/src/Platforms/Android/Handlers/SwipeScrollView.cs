/*
 * Extends MAUI's Android scroll view with an OnSwipe event and fields for touch-down coordinates
 * and a scrolling flag. Every constructor only forwards to the base class.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Microsoft.Maui.Platform;
using LannoTix.Core.Views.UserControls;
using AView = Android.Views.View;

namespace LannoTix.Core.Platforms.Android.Handlers
{
    internal class SwipeScrollView : MauiScrollView
    {
        public event EventHandler<SwipeInfo> OnSwipe;
        private float _downX, _downY;
        private bool _disableScrolling;

        public SwipeScrollView(Context context) : base(context)
        {
        }

        public SwipeScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public SwipeScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// Used by the Android runtime when it wraps an existing Java object instead of
        /// constructing a new view.
        /// </summary>
        protected SwipeScrollView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
