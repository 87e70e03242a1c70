/*
 * Draws a round cooking gauge on an Android canvas: an inner progress arc, an outer ring of dashes
 * lit up to the current temperature with a thicker dash at the target, temperature labels, a
 * centred time with a blinking colon, a reception icon and an optional countdown. Public setters
 * store a value and queue a redraw on the UI thread, and OnDraw reads everything back.
 * OnSizeChanged must run before any drawing, since it builds the rectangles, stroke widths, text
 * sizes and first bitmap the Draw methods use. Three background loops animate the temperature, a
 * heating cycle and the colon, each with its own CancellationTokenSource, and starting a loop
 * cancels the previous one of that kind.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Telladex.Core;
using Telladex.Helpers;
using static Telladex.Communication.BLEManager;
using Telladex.DataAccess;
using Telladex.Core.Settings;

namespace SolbeNor
{
    public class CookThermometerView :View
    {
        /// <summary>
        /// Paints are created once in Initialize; stroke widths and text sizes are filled in by
        /// OnSizeChanged because they scale with the view width.
        /// </summary>
        private Paint _paintInnerCircleBase, _paintInnerCircleDone, _paintInnerCircleActive;
        private Paint _paintOuterCircleBase, _paintOuterCircleTarget, _paintOuterCircleActive, _paintOuterCircleActiveTarget;
        private Paint _paintLabels, _paintCurrentTime;
        private Paint _paintBLEImg;
        private Paint _paintCountDownValue, _paintCountDownUnit;

        /// <summary>
        /// All three rectangles are built in OnSizeChanged from the width alone, so they stay
        /// square and the arcs stay circular.
        /// </summary>
        private RectF _innerCircleRect, _outerCircleRect, _outerCircleTargetRect;
        private RectF _bleBmpRect;
        private float _startAngle = (float)(CommonConsts.Thermometer.START_ANGLE * 180 / Math.PI); //radians * 180 / PI = degrees (angle for arc must be in degrees)
        /// <summary>
        /// Sweep of the inner progress arc in degrees, since Canvas.DrawArc takes degrees while the
        /// constants are radians.
        /// </summary>
        private float _drawAngleInner = (float)((CommonConsts.Thermometer.END_ANGLE_INNER - CommonConsts.Thermometer.START_ANGLE) * 180 / Math.PI);
        /// <summary>
        /// Sweep of the whole outer dash ring in degrees, split into dashes by _tempDrawAngle.
        /// </summary>
        private float _drawAngleOuter = (float)((CommonConsts.Thermometer.END_ANGLE_OUTER - CommonConsts.Thermometer.START_ANGLE) * 180 / Math.PI);
        private PointF _circleCenter, _baselineCenter;
        /// <summary>
        /// Angle in radians between two neighbouring labels, set in Initialize.
        /// </summary>
        private float _labelStep;
        /// <summary>
        /// Temperature step between labels, an integer division, so middle labels may fall short of
        /// an even spacing; the last label prints _lastTemp directly.
        /// </summary>
        private int _textStep;
        private int _firstTemp, _lastTemp;
        private float _tempDrawAngle, _tempLabelMaxTextWidth;

        private float _labelRadius;

        private Bitmap _bmp;
        /// <summary>
        /// Reception state whose bitmap is currently held in _bmp, so DrawBLEImage reloads only
        /// when BLEReception differs from it.
        /// </summary>
        private BLE_RECEPTION _loadedBmp;

        private CancellationTokenSource _heatingAnimCancelSource, _currentTimeColonBlinkCancelSource, _currentTempAnimCancelSource;
        private int _currentTempAnimCylcles = (int)(CommonConsts.Thermometer.CONTROLLER_CYCLE_SECONDS * 10); //10 per second
        /// <summary>
        /// Delay in milliseconds between animation steps. Because the cycle count is ten per
        /// second, this works out to about 90 ms, so all steps together take about 90% of one
        /// controller cycle.
        /// </summary>
        private int _currentTempAnimWaitTime;
        private bool _colonVisibility = false;

        /// <summary>
        /// Backing fields for the properties below; writing these directly skips the redraw that
        /// the setters queue.
        /// </summary>
        public float _targetTemperature, _currentTemperature;
        public int _percentDone, _percentActive;
        public TimeSpan _currentTime;
        public BLE_RECEPTION _bleReception;
        public int? _countDownSeconds;
        public bool _countDownVisibility;

        public CookThermometerView(Context context) : base(context) => Initialize();
        public CookThermometerView(Context context, IAttributeSet attrs) : base(context, attrs) => Initialize();
        public CookThermometerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => Initialize();

        #region API

        public float TargetTemperature
        {
            get { return _targetTemperature; }
            set
            {
                _targetTemperature = value;
                InvalidateOnMainThread();
            }
        }
        /// <summary>
        /// Animates the current temperature towards value in small steps on a background task, or
        /// sets it at once when anim is false.
        /// </summary>
        public void SetCurrentTemperature(float value, bool anim = true)
        {
            _currentTempAnimWaitTime = (int)(CommonConsts.Thermometer.CONTROLLER_CYCLE_SECONDS * 1000 * 0.9 / _currentTempAnimCylcles);

            //stop heating animation
            if (_currentTemperature >= 40 && _heatingAnimCancelSource != null) _heatingAnimCancelSource.Cancel();

            //cancel previous 
            if (_currentTempAnimCancelSource != null) _currentTempAnimCancelSource.Cancel();
            _currentTempAnimCancelSource = new CancellationTokenSource();
            var token = _currentTempAnimCancelSource.Token;

            Func<Task> animUpdate = async () =>
            {
                // Dividing by cycles + 1 keeps the loop short of the target, and the final
                // assignment below snaps to it. Example: from 20 to 41 with 20 cycles the step is
                // 1, the loop ends at 40, then the value becomes 41. The start value is read when
                // the task runs, not when this method is called.
                float partualValue = (value - _currentTemperature) / (_currentTempAnimCylcles + 1);

                for (int i = 0; i < _currentTempAnimCylcles; i++)
                {
                    try
                    {
                        _currentTemperature += partualValue;
                        InvalidateOnMainThread();

                        await Task.Delay(_currentTempAnimWaitTime, token);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }

                _currentTemperature = value;
                InvalidateOnMainThread();
            };

            // If the token is already cancelled before the task is scheduled, the task does not
            // run at all.
            if (anim)
                Task.Factory.StartNew(animUpdate, _currentTempAnimCancelSource.Token);
            else
            {
                _currentTemperature = value;
                InvalidateOnMainThread(); 
            }
        }
        public float CurrentTemperature { get { return _currentTemperature; } }

        public int PercentDone
        {
            get { return _percentDone; }
            set
            {
                _percentDone = value;
                InvalidateOnMainThread();
            }
        }
        public int PercentActive
        {
            get { return _percentActive; }
            set
            {
                _percentActive = value;
                InvalidateOnMainThread();
            }
        }
        public TimeSpan CurrentTime
        {
            get { return _currentTime; }
            set
            {
                _currentTime = value;
                InvalidateOnMainThread();
            }
        }
        public BLE_RECEPTION BLEReception
        {
            get { return _bleReception; }
            set
            {
                _bleReception = value;
                InvalidateOnMainThread();
            }
        }

        public int? CountDownSeconds
        {
            get { return _countDownSeconds; }
            set
            {
                _countDownSeconds = value;
                InvalidateOnMainThread();
            }
        }

        public bool CountDownVisibility
        { 
            get { return _countDownVisibility; }
            set
            {
                _countDownVisibility = value;
                InvalidateOnMainThread();
            }
        }

        /// <summary>
        /// Runs an endless loop showing a pulsing temperature until its token is cancelled, here or
        /// by SetCurrentTemperature.
        /// </summary>
        public void StartHeatingAnimation()
        {
            if (_heatingAnimCancelSource != null) _heatingAnimCancelSource.Cancel();
            _heatingAnimCancelSource = new CancellationTokenSource();
            var token = _heatingAnimCancelSource.Token;

            Task.Factory.StartNew(async () =>
            {
                int i = 0;
                while (true)
                {
                    try
                    {
                        // i goes 1, 2, 3, 0 modulo 4, so the shown temperature cycles 40, 42, 44,
                        // 38, one step every 750 ms.
                        _currentTemperature = 38 + ((i += 1) % 4) * 2;
                        InvalidateOnMainThread();
                        await Task.Delay(750, token);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }, _heatingAnimCancelSource.Token);
        }
        /// <summary>
        /// Toggles the colon of the time display every 750 ms until cancelled by the next start or
        /// by StopBlinkCurrentPhase.
        /// </summary>
        public void StartBlinkCurrentPhase()
        {
            if (_currentTimeColonBlinkCancelSource != null) _currentTimeColonBlinkCancelSource.Cancel();
            _currentTimeColonBlinkCancelSource = new CancellationTokenSource();

            Task.Factory.StartNew(async () =>
            {
                while (true)
                {
                    try
                    {
                        _colonVisibility = !_colonVisibility;
                        InvalidateOnMainThread();
                        await Task.Delay(750, _currentTimeColonBlinkCancelSource.Token);
                    }
                    catch (Exception)
                    {
                        break;
                    }
                }
            }, _currentTimeColonBlinkCancelSource.Token);
        }
        /// <summary>
        /// Stops the blink and leaves the colon visible, whatever state the loop last left it in.
        /// </summary>
        public void StopBlinkCurrentPhase()
        {
            if (_currentTimeColonBlinkCancelSource != null) _currentTimeColonBlinkCancelSource.Cancel();
            _colonVisibility = true;
            InvalidateOnMainThread();
        }

        #endregion

        /// <summary>
        /// Setters and background loops call this from any thread; Invalidate must run on the UI
        /// thread. Context has to be an Activity, otherwise the cast throws.
        /// </summary>
        void InvalidateOnMainThread()
        {
            ((Activity)Context).RunOnUiThread(() => { Invalidate(); });
        }

        /// <summary>
        /// Lays out every shape from the new width w. Example with w = 440: inner circle 220 px
        /// wide, outer 264 px, inner stroke 20 px, outer base stroke 14 px.
        /// </summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            //init Rect margins for circles, then adjust to width and height
            _innerCircleRect = new RectF(.25f, .125f, .75f, .625f);
            // Every edge, top and bottom included, is multiplied by w, so the inner rect is a 0.5w
            // square and the outer a 0.6w square, both centred at 0.375w down.
            _innerCircleRect.Set(_innerCircleRect.Left * w, _innerCircleRect.Top * w, _innerCircleRect.Right * w, _innerCircleRect.Bottom * w);
            _outerCircleRect = new RectF(.2f, .075f, .8f, .675f);
            _outerCircleRect.Set(_outerCircleRect.Left * w, _outerCircleRect.Top * w, _outerCircleRect.Right * w, _outerCircleRect.Bottom * w);

            _paintInnerCircleBase.StrokeWidth = w / 22f;
            _paintInnerCircleDone.StrokeWidth = _paintInnerCircleBase.StrokeWidth;
            _paintInnerCircleActive.StrokeWidth = _paintInnerCircleBase.StrokeWidth;

            _paintOuterCircleBase.StrokeWidth = _paintInnerCircleBase.StrokeWidth * 0.7f;
            _paintOuterCircleTarget.StrokeWidth = _paintInnerCircleBase.StrokeWidth;
            _paintOuterCircleActive.StrokeWidth = _paintOuterCircleBase.StrokeWidth;
            _paintOuterCircleActiveTarget.StrokeWidth = _paintOuterCircleTarget.StrokeWidth;

            //create new rectangle for target
            float sizeDiff = _paintOuterCircleTarget.StrokeWidth - _paintOuterCircleBase.StrokeWidth;

            var angleTotal = (float) (_drawAngleOuter * Math.PI / 180d);
            // Splits the ring into DASHES_OUTER slots of DASH_STEP units each; a dash covers one
            // unit, so with a step of two each dash fills half its slot and leaves the rest as a
            // gap.
            var angleStep = angleTotal / (CommonConsts.Thermometer.DASHES_OUTER * CommonConsts.Thermometer.DASH_STEP);
            _tempDrawAngle = (float) (angleStep * 180 / Math.PI);
            
            float rectDiff = sizeDiff / 2f;
            _outerCircleTargetRect = new RectF(_outerCircleRect.Left - rectDiff,
                _outerCircleRect.Top - rectDiff,
                _outerCircleRect.Right + rectDiff,
                _outerCircleRect.Bottom + rectDiff);
            
            // Labels sit on a radius of 0.4w, outside the outer ring's 0.3w, before the per-label
            // factors in DrawLabels.
            _labelRadius = w / 2f * 0.8f;

            _circleCenter = new PointF(w / 2f, _innerCircleRect.Top + _innerCircleRect.Height() / 2f);
            // 0.6w ring height plus 0.03w puts the time baseline at 0.63w, just under the circles
            // inside the 0.65w-tall view.
            _baselineCenter = new PointF(w / 2f, _outerCircleRect.Top / 2.5f + _outerCircleRect.Height());

            // The time text is scaled in DrawCurrentTime to about half the inner circle's width.
            _tempLabelMaxTextWidth = _innerCircleRect.Width() / 2;

            //update labelPaint due to different size
            _paintLabels.TextSize = _paintInnerCircleBase.StrokeWidth;

            //sync graphics to the circle at 5 o'clock
            float xx = (float)(_circleCenter.X + Math.Cos(CommonConsts.Thermometer.END_ANGLE_INNER - Math.PI / 12) * ((w / 2f) * 0.50));
            float yy = (float)(_circleCenter.Y + Math.Sin(CommonConsts.Thermometer.END_ANGLE_INNER - Math.PI / 12) * ((w / 2f) * 0.50));
            _bleBmpRect = new RectF(xx, yy, xx + _paintInnerCircleBase.StrokeWidth * 2.5f, yy + _paintInnerCircleBase.StrokeWidth * 2.5f);
            _bmp = BitmapLoader.LoadScaledImg((int)_bleBmpRect.Width(), (int)_bleBmpRect.Height(), Resources, Resource.Drawable.ble_wifi_none);
            // Marks which icon _bmp holds, so DrawBLEImage loads another only when the reception
            // changes.
            _loadedBmp = BLE_RECEPTION.NOT_CONNECTED;

            _paintCountDownValue.TextSize = _paintInnerCircleBase.StrokeWidth * 1.5f;
            _paintCountDownUnit.TextSize = _paintInnerCircleBase.StrokeWidth * 0.75f;
        }

        /// <summary>
        /// Takes the width as given and forces the height to 65% of it, matching the proportions
        /// used in OnSizeChanged.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // get Height and Width constraints
            int calculatedWidth = MeasureSpec.GetSize(widthMeasureSpec);
            int calculatedHeight = (int)(calculatedWidth * 0.65f);
            base.OnMeasure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(calculatedHeight, MeasureSpecMode.Exactly));
        }

        /// <summary>
        /// Draw order sets layering: the dash ring first, then the progress arc, labels, time,
        /// countdown and finally the icon on top.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);

            DrawTemperature(canvas);
            DrawProgress(canvas);
            DrawLabels(canvas);
            DrawCurrentTime(canvas);

            if (CountDownVisibility)
            {
                DrawCountDown(canvas);
                // While the countdown shows, the reception is forced to the not-connected icon,
                // which sits where the countdown text is drawn. Going through the property also
                // queues another redraw.
                BLEReception = BLE_RECEPTION.NOT_CONNECTED;
            }

            DrawBLEImage(canvas);            
        }

        /// <summary>
        /// Builds the paints and the label scale; the temperature unit setting is read once here,
        /// so changing it later does not update an existing view.
        /// </summary>
        private void Initialize()
        {
            _paintInnerCircleBase = new Paint(PaintFlags.AntiAlias);
            _paintInnerCircleBase.SetStyle(Paint.Style.Stroke);
            _paintInnerCircleBase.Color = Resources.GetColor(Resource.Color.blue_thermo_inner_base);
            _paintInnerCircleDone = new Paint(PaintFlags.AntiAlias);
            _paintInnerCircleDone.SetStyle(Paint.Style.Stroke);
            _paintInnerCircleDone.Color = Resources.GetColor(Resource.Color.white_thermo);
            _paintInnerCircleActive = new Paint(PaintFlags.AntiAlias);
            _paintInnerCircleActive.SetStyle(Paint.Style.Stroke);
            _paintInnerCircleActive.Color = Resources.GetColor(Resource.Color.white_thermo);

            _paintOuterCircleBase = new Paint(PaintFlags.AntiAlias);
            _paintOuterCircleBase.SetStyle(Paint.Style.Stroke);
            _paintOuterCircleBase.Color = Resources.GetColor(Resource.Color.white_thermo);
            _paintOuterCircleTarget = new Paint(PaintFlags.AntiAlias);
            _paintOuterCircleTarget.SetStyle(Paint.Style.Stroke);
            _paintOuterCircleTarget.Color = Resources.GetColor(Resource.Color.white_thermo);
            _paintOuterCircleActive = new Paint(PaintFlags.AntiAlias);
            _paintOuterCircleActive.SetStyle(Paint.Style.Stroke);
            _paintOuterCircleActive.Color = Resources.GetColor(Resource.Color.yellow_thermo);
            _paintOuterCircleActiveTarget = new Paint(PaintFlags.AntiAlias);
            _paintOuterCircleActiveTarget.SetStyle(Paint.Style.Stroke);
            _paintOuterCircleActiveTarget.Color = Resources.GetColor(Resource.Color.yellow_thermo);

            _paintLabels = new Paint(PaintFlags.AntiAlias);
            _paintLabels.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal));
            _paintLabels.Color = Resources.GetColor(Resource.Color.blue_thermo_text);

            _paintBLEImg = new Paint(PaintFlags.AntiAlias);
            _paintBLEImg.FilterBitmap = true;

            _paintCountDownValue = new Paint(PaintFlags.AntiAlias);
            _paintCountDownValue.Color = Resources.GetColor(Resource.Color.yellow_thermo);
            _paintCountDownUnit = new Paint(PaintFlags.AntiAlias);
            _paintCountDownUnit.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal));
            _paintCountDownUnit.Color = Resources.GetColor(Resource.Color.yellow_thermo);

            _paintCurrentTime = new Paint(PaintFlags.AntiAlias);
            _paintCurrentTime.Color = Resources.GetColor(Resource.Color.yellow_thermo);

            // LABEL_COUNT labels have LABEL_COUNT − 1 gaps across the outer ring's angle.
            _labelStep = (CommonConsts.Thermometer.END_ANGLE_OUTER - CommonConsts.Thermometer.START_ANGLE) / (CommonConsts.Thermometer.LABEL_COUNT - 1);

            if ((TemperatureUnit.Unit)TelladexRepository.Instance.TemperatureType == TemperatureUnit.Unit.CELSIUS)
            {
                _firstTemp = CommonConsts.Thermometer.START_CELSIUS;
                _lastTemp = CommonConsts.Thermometer.END_CELSIUS;
            }
            else
            {
                _firstTemp = CommonConsts.Thermometer.START_FAHRENHEIT;
                _lastTemp = CommonConsts.Thermometer.END_FAHRENHEIT;
            }
            _textStep = (_lastTemp - _firstTemp) / (CommonConsts.Thermometer.LABEL_COUNT - 1);
        }

        /// <summary>
        /// Places each label on a circle around the gauge centre, each with its own angle offset
        /// and radius factor so the text sits clear of the ring.
        /// </summary>
        private void DrawLabels(Canvas c)
        {
            for (int i = 0; i < CommonConsts.Thermometer.LABEL_COUNT; i++)
            {
                string txt;

                if (i == 0) txt = _firstTemp + "°";//minimum temp
                else if (i == CommonConsts.Thermometer.LABEL_COUNT - 1) txt = _lastTemp + "°"; //maximum temp
                else txt = (_textStep * i + _firstTemp) + "°";

                //x and y is the position where label will be draw 
                float x, y;

                // Indices 4, 3 and 2 are pulled back by 7°, 7° and 4°, with radius factors 0.875,
                // 1 and 1.06; index 1 has no angle shift, and index 0 and those above 4 move
                // forward 5°.
                if (i == 4)
                {
                    x = (float)(_circleCenter.X + Math.Cos(CommonConsts.Thermometer.START_ANGLE - 7 * Math.PI / 180 + _labelStep * i) * _labelRadius * 0.875);
                    y = (float)(_circleCenter.Y + Math.Sin(CommonConsts.Thermometer.START_ANGLE - 7 * Math.PI / 180 + _labelStep * i) * _labelRadius * 0.875);
                }
                else if (i == 3)
                {
                    x = (float)(_circleCenter.X + Math.Cos(CommonConsts.Thermometer.START_ANGLE - 7 * Math.PI / 180 + _labelStep * i) * _labelRadius);
                    y = (float)(_circleCenter.Y + Math.Sin(CommonConsts.Thermometer.START_ANGLE - 7 * Math.PI / 180 + _labelStep * i) * _labelRadius);
                }
                else if (i == 2)
                {
                    x = (float)(_circleCenter.X + Math.Cos(CommonConsts.Thermometer.START_ANGLE - Math.PI / 45 + _labelStep * i) * _labelRadius * 1.06f);
                    y = (float)(_circleCenter.Y + Math.Sin(CommonConsts.Thermometer.START_ANGLE - Math.PI / 45 + _labelStep * i) * _labelRadius * 1.06f);
                }
                else if (i == 1)
                {
                    x = (float)(_circleCenter.X + Math.Cos(CommonConsts.Thermometer.START_ANGLE + _labelStep * i) * _labelRadius * 1.085f);
                    y = (float)(_circleCenter.Y + Math.Sin(CommonConsts.Thermometer.START_ANGLE + _labelStep * i) * _labelRadius * 1.085f);
                }
                else
                {
                    x = (float)(_circleCenter.X + Math.Cos(CommonConsts.Thermometer.START_ANGLE + Math.PI / 36 + _labelStep * i) * _labelRadius * 1.025f);
                    y = (float)(_circleCenter.Y + Math.Sin(CommonConsts.Thermometer.START_ANGLE + Math.PI / 36 + _labelStep * i) * _labelRadius * 1.025f);
                }

                // x and y are the left end of the text baseline, so the text extends clockwise
                // from each computed point.
                c.DrawText(txt, x, y, _paintLabels);
            }
        }

        /// <summary>
        /// Draws a full base arc, then the done part from the start, then the active part
        /// continuing from where done ends. Example with a 240° sweep, done 30 and active 50: done
        /// covers 72°, active starts 72° in and covers 48°.
        /// </summary>
        private void DrawProgress(Canvas c)
        {
            c.DrawArc(_innerCircleRect, _startAngle, _drawAngleInner, false, _paintInnerCircleBase);
            c.DrawArc(_innerCircleRect, _startAngle, _drawAngleInner / 100 * PercentDone, false, _paintInnerCircleDone);
            c.DrawArc(_innerCircleRect, _startAngle + (_drawAngleInner / 100 * PercentDone), _drawAngleInner / 100 * (PercentActive - PercentDone), false, _paintInnerCircleActive);
        }
        /// <summary>
        /// Each dash stands for a temperature DASH_STEP above the last, counted from START_CELSIUS;
        /// it is lit when that temperature is at or below the current one.
        /// </summary>
        private void DrawTemperature(Canvas c)
        {
            for (int i = 0; i < CommonConsts.Thermometer.DASHES_OUTER; i++) //dash count
            {
                //current draw temp. use in comparison
                var currTemp = CommonConsts.Thermometer.START_CELSIUS + CommonConsts.Thermometer.DASH_STEP * i;
                //brush for arc: active (if less or equals to current temperature)
                Paint paint, paintTarget;
                if (currTemp <= CurrentTemperature)
                {
                    paint = _paintOuterCircleActive;
                    paintTarget = _paintOuterCircleActiveTarget;
                }
                else
                {
                    paint = _paintOuterCircleBase;
                    paintTarget = _paintOuterCircleTarget;
                }
                //target temp check
                if (currTemp == TargetTemperature || currTemp == TargetTemperature - 1)
                    c.DrawArc(_outerCircleTargetRect, _startAngle + _tempDrawAngle * CommonConsts.Thermometer.DASH_STEP * i, _tempDrawAngle, false, paintTarget);
                else
                    c.DrawArc(_outerCircleRect, _startAngle + _tempDrawAngle * CommonConsts.Thermometer.DASH_STEP * i, _tempDrawAngle, false, paint);
            }
        }
        /// <summary>
        /// Nothing is drawn for a zero or negative time. The text size is rescaled on every draw
        /// towards _tempLabelMaxTextWidth.
        /// </summary>
        private void DrawCurrentTime(Canvas c)
        {
            if (CurrentTime.TotalSeconds <= 0) return;
            //needed strings
            string hours, minutes;
            TextFormatter.ShortTime(CurrentTime, out hours, out minutes);
            string time = hours + ":" + minutes;
            //we need a text drawing with the center in _baselineCenter.X
            //ratio text/drawingWidth
            var curTextWidth = _paintCurrentTime.MeasureText(time);
            // Ratio of wanted to actual width, rounded to one decimal. Example: wanted 110 px,
            // measured 55 px gives 2.0, so the size doubles; on the next draw the ratio rounds to
            // 1.0 and the size stays put.
            var koef = (float)Math.Round((_tempLabelMaxTextWidth / curTextWidth), 1);
            //text size
            _paintCurrentTime.TextSize *= koef;
            //get width with updated dimensions
            var newTxtWidth = _paintCurrentTime.MeasureText(time);
            //start measure
            c.DrawText(hours, _baselineCenter.X - newTxtWidth / 2, _baselineCenter.Y, _paintCurrentTime);
            // Hours start half the full width left of centre, so hours, colon and minutes together
            // are centred on _baselineCenter.X.
            var hoursWidth = _paintCurrentTime.MeasureText(hours);
            //colon with visiblity
            if (_colonVisibility)
                c.DrawText(":", _baselineCenter.X - newTxtWidth / 2 + hoursWidth, _baselineCenter.Y, _paintCurrentTime);
            else
            {
                // The hidden colon is drawn in transparent paint, then the colour is restored,
                // because the same paint draws the minutes next.
                _paintCurrentTime.Color = Resources.GetColor(Android.Resource.Color.Transparent);
                c.DrawText(":", _baselineCenter.X - newTxtWidth / 2 + hoursWidth, _baselineCenter.Y, _paintCurrentTime);
                _paintCurrentTime.Color = Resources.GetColor(Resource.Color.yellow_thermo);
            }
            // Minutes are offset by the colon's width whether it is visible or not, so the text
            // does not shift while blinking.
            c.DrawText(minutes, _baselineCenter.X - newTxtWidth / 2 + hoursWidth + _paintCurrentTime.MeasureText(":"), _baselineCenter.Y, _paintCurrentTime);
        }
        /// <summary>
        /// Loads a scaled bitmap only when the reception differs from the one already held,
        /// disposing the old one first, then stretches it into _bleBmpRect.
        /// </summary>
        private void DrawBLEImage(Canvas c)
        {
            if (_loadedBmp != BLEReception)//loading only when new value detected, to reduce disk access
            {
                if (_bmp != null) _bmp.Dispose();
                switch (BLEReception)
                {
                    case BLE_RECEPTION.BAD:
                        _bmp = BitmapLoader.LoadScaledImg((int)_bleBmpRect.Width(), (int)_bleBmpRect.Height(), Resources, Resource.Drawable.ble_wifi_low_ich);
                        break;
                    case BLE_RECEPTION.MODERATE:
                        _bmp = BitmapLoader.LoadScaledImg((int)_bleBmpRect.Width(), (int)_bleBmpRect.Height(), Resources, Resource.Drawable.ble_wifi_medium_ico);
                        break;
                    case BLE_RECEPTION.GOOD:
                        _bmp = BitmapLoader.LoadScaledImg((int)_bleBmpRect.Width(), (int)_bleBmpRect.Height(), Resources, Resource.Drawable.ble_wifi_good_ico);
                        break;
                    case BLE_RECEPTION.NOT_CONNECTED:
                    // Any value not listed, as well as NOT_CONNECTED, gets the no-signal icon.
                    default:
                        _bmp = BitmapLoader.LoadScaledImg((int)_bleBmpRect.Width(), (int)_bleBmpRect.Height(), Resources, Resource.Drawable.ble_wifi_none);
                        break;
                }
                _loadedBmp = BLEReception;
            }
            c.DrawBitmap(_bmp,
                new Rect(0, 0, _bmp.Width, _bmp.Height),
                _bleBmpRect, _paintBLEImg);
        }
        /// <summary>
        /// Draws the countdown value starting at the icon's horizontal middle on its bottom edge,
        /// with the unit part right after it in the smaller paint.
        /// </summary>
        private void DrawCountDown(Canvas c)
        {
            string minutes, seconds;
            TextFormatter.NiceTime(CountDownSeconds, out minutes, out seconds);

            float startX = _bleBmpRect.Left + _bleBmpRect.Width() / 2 ;

            c.DrawText(minutes, startX, _bleBmpRect.Top + _bleBmpRect.Height(), _paintCountDownValue);
            c.DrawText(seconds, startX + _paintCountDownValue.MeasureText(minutes), _bleBmpRect.Top + _bleBmpRect.Height(), _paintCountDownUnit);
        }
    }
}
