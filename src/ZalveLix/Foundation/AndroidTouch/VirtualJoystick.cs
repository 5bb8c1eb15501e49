/*
 * Emulates an analog stick with four keys, keeping one touch held while any direction key is down.
 * The first press puts ACTION_DOWN at the center. After a short delay, a background loop slides
 * the touch toward the target point in ACTION_MOVE steps. Later key changes cancel that loop and
 * jump straight to the new target. Releasing the last key lifts the touch at the last target. Key
 * handlers, the delayed loop and Reset all share the pressed flags, _isTouching, _currentTouchId
 * and the cancellation source. The touch ID is picked once per session from whichever direction
 * started it.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using System.Threading;
using Serilog;
using ZalveLix.Models;

namespace ZalveLix.Foundation.AndroidTouch
{
    public class VirtualJoystick
    {
        private readonly KeyMappingModel _model;
        private readonly Func<int, int, int, int, int, int, bool> _injectMultiTouchEvent;
        private readonly JoystickKeyConfig _keyConfig;

        /// <summary>
        /// Zero means no touch session is open. Otherwise it holds one of the four direction IDs.
        /// </summary>
        private int _currentTouchId;
        private readonly int _upTouchId;
        private readonly int _downTouchId;
        private readonly int _leftTouchId;
        private readonly int _rightTouchId;

        private bool _isUpPressed;
        private bool _isDownPressed;
        private bool _isLeftPressed;
        private bool _isRightPressed;
        private bool _isTouching;

        /// <summary>
        /// The point where the session's ACTION_UP is sent. It is set on every update while any key
        /// is held.
        /// </summary>
        private PointEx? _lastDirectionPoint;
        private PointEx? _pendingDirectionPoint;
        /// <summary>
        /// Wait between ACTION_DOWN and the first interpolated move.
        /// </summary>
        private const int DOWN_TO_MOVE_DELAY_MS = 8;
        private CancellationTokenSource? _moveDelayToken;

        /// <summary>
        /// Target offset from the center, and the spacing of interpolation steps, in model
        /// coordinates.
        /// </summary>
        private const double JOYSTICK_RADIUS = 90.0;
        private const double STEP_DISTANCE = 5.0;
        private const int INTERPOLATION_INTERVAL_MS = 4;

        public const int ACTION_DOWN = 0;
        public const int ACTION_UP = 1;
        public const int ACTION_MOVE = 2;

        public VirtualJoystick(KeyMappingModel model, Func<int, int, int, int, int, int, bool> injectMultiTouchEvent, int upId, int downId, int leftId, int rightId)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _injectMultiTouchEvent = injectMultiTouchEvent ?? throw new ArgumentNullException(nameof(injectMultiTouchEvent));
            // A model without JoystickKeys falls back to a default JoystickKeyConfig.
            _keyConfig = model.JoystickKeys ?? new JoystickKeyConfig();
            _upTouchId = upId;
            _downTouchId = downId;
            _leftTouchId = leftId;
            _rightTouchId = rightId;
            _isTouching = false;
            _currentTouchId = 0;

            ValidateModel();

            Log.Information("VirtualJoystick initialized with keys: Up={Up}(id={UpId}), Down={Down}(id={DownId}), Left={Left}(id={LeftId}), Right={Right}(id={RightId})",
                _keyConfig.UpKey, _upTouchId, 
                _keyConfig.DownKey, _downTouchId, 
                _keyConfig.LeftKey, _leftTouchId, 
                _keyConfig.RightKey, _rightTouchId);
        }

        private void ValidateModel()
        {
            if (_model.Type != 2) // Joystick
            {
                Log.Error("KeyMappingModel Type must be 2 (Joystick), but got {Type}", _model.Type);
                throw new ArgumentException("KeyMappingModel Type must be 2 (Joystick)", nameof(_model));
            }

            if (_model.CenterPosition == null || _model.TopPosition == null ||
                _model.BottomPosition == null || _model.LeftPosition == null ||
                _model.RightPosition == null || _model.TopLeftPosition == null ||
                _model.TopRightPosition == null || _model.BottomLeftPosition == null ||
                _model.BottomRightPosition == null)
            {
                Log.Error("All direction positions must be initialized in KeyMappingModel");
                throw new ArgumentException("All direction positions must be initialized", nameof(_model));
            }

            if (_model.Width <= 0 || _model.Height <= 0)
            {
                Log.Warning("Model Width or Height is invalid: Width={Width}, Height={Height}",
                    _model.Width, _model.Height);
            }
        }

        /// <summary>
        /// Any key that is not one of the four directions maps to the up ID. Callers only reach
        /// this after a direction flag changed.
        /// </summary>
        private int GetDirectionTouchId(Key key)
        {
            if (key == _keyConfig.UpKey) return _upTouchId;
            if (key == _keyConfig.DownKey) return _downTouchId;
            if (key == _keyConfig.LeftKey) return _leftTouchId;
            if (key == _keyConfig.RightKey) return _rightTouchId;
            return _upTouchId;
        }

        public bool IsJoystickKey(Key key)
        {
            return _keyConfig.IsJoystickKey(key);
        }

        /// <summary>
        /// Only a press that changes a flag counts. Key repeats of a held direction and keys
        /// outside the config leave stateChanged false and send nothing.
        /// </summary>
        public void HandleKeyDown(Key key)
        {
            bool stateChanged = false;

            if (key == _keyConfig.UpKey)
            {
                if (!_isUpPressed)
                {
                    _isUpPressed = true;
                    stateChanged = true;
                }
            }
            else if (key == _keyConfig.DownKey)
            {
                if (!_isDownPressed)
                {
                    _isDownPressed = true;
                    stateChanged = true;
                }
            }
            else if (key == _keyConfig.LeftKey)
            {
                if (!_isLeftPressed)
                {
                    _isLeftPressed = true;
                    stateChanged = true;
                }
            }
            else if (key == _keyConfig.RightKey)
            {
                if (!_isRightPressed)
                {
                    _isRightPressed = true;
                    stateChanged = true;
                }
            }

            // The session keeps the ID of the key that opened it. Pressing Left while Up is held
            // still moves the Up ID, even after Up is released.
            if (stateChanged)
            {
                // If this is a new touch session, use the specific direction's TouchID
                if (!_isTouching)
                {
                    _currentTouchId = GetDirectionTouchId(key);
                }
                
                Log.Debug("Joystick key pressed: {Key}, State: Up={Up}, Down={Down}, Left={Left}, Right={Right}",
                    key, _isUpPressed, _isDownPressed, _isLeftPressed, _isRightPressed);
                UpdateJoystickState();
            }
        }

        /// <summary>
        /// Releasing a direction that was not held sends nothing.
        /// </summary>
        public void HandleKeyUp(Key key)
        {
            bool stateChanged = false;

            if (key == _keyConfig.UpKey)
            {
                if (_isUpPressed)
                {
                    _isUpPressed = false;
                    stateChanged = true;
                }
            }
            else if (key == _keyConfig.DownKey)
            {
                if (_isDownPressed)
                {
                    _isDownPressed = false;
                    stateChanged = true;
                }
            }
            else if (key == _keyConfig.LeftKey)
            {
                if (_isLeftPressed)
                {
                    _isLeftPressed = false;
                    stateChanged = true;
                }
            }
            else if (key == _keyConfig.RightKey)
            {
                if (_isRightPressed)
                {
                    _isRightPressed = false;
                    stateChanged = true;
                }
            }

            if (stateChanged)
            {
                Log.Debug("Joystick key released: {Key}, State: Up={Up}, Down={Down}, Left={Left}, Right={Right}",
                    key, _isUpPressed, _isDownPressed, _isLeftPressed, _isRightPressed);
                UpdateJoystickState();
            }
        }

        /// <summary>
        /// Recomputes the target from all four flags on every change, so the result depends on the
        /// held set, not on which key changed.
        /// </summary>
        private void UpdateJoystickState()
        {
            PointEx targetPoint = GetCurrentDirectionPoint();

            if (_isUpPressed || _isDownPressed || _isLeftPressed || _isRightPressed)
            {
                if (!_isTouching)
                {
                    // The touch starts at the center, not at the target. The delayed loop supplies
                    // the slide outward.
                    SendTouchDown(_model.CenterPosition!);
                    _isTouching = true;
                    Log.Debug("New touch session started with TouchID={TouchId}", _currentTouchId);
                    
                    _pendingDirectionPoint = targetPoint;
                    ScheduleDelayedMove(targetPoint);
                }
                else
                {
                    // A change in mid-session abandons any running interpolation and sends a
                    // single ACTION_MOVE straight to the new target.
                    CancelDelayedMove();
                    SendTouchMove(targetPoint);
                }
                _lastDirectionPoint = targetPoint;
            }
            else
            {
                // Cancels before lifting, so that the loop cannot inject a move after the
                // ACTION_UP.
                CancelDelayedMove();
                
                if (_isTouching)
                {
                    // _lastDirectionPoint is non-null here, because it was set on the update that
                    // opened this session.
                    SendTouchUp(_lastDirectionPoint!);
                    Log.Debug("Touch session ended with TouchID={TouchId}", _currentTouchId);
                    _isTouching = false;
                    _lastDirectionPoint = null;
                    _pendingDirectionPoint = null;
                    _currentTouchId = 0;
                }
            }
        }

        /// <summary>
        /// Safe to call with no pending move. Nulling the field lets ScheduleDelayedMove and Reset
        /// tell that nothing is scheduled.
        /// </summary>
        private void CancelDelayedMove()
        {
            _moveDelayToken?.Cancel();
            _moveDelayToken?.Dispose();
            _moveDelayToken = null;
        }

        /// <summary>
        /// The method is async void, so callers do not wait: ACTION_DOWN returns at once and the
        /// moves arrive later on whatever context resumes the awaits. The target point is fixed at
        /// scheduling time, and any later change goes through CancelDelayedMove.
        /// </summary>
        private async void ScheduleDelayedMove(PointEx targetPoint)
        {
            CancelDelayedMove();
            _moveDelayToken = new CancellationTokenSource();
            var token = _moveDelayToken.Token;

            try
            {
                await Task.Delay(DOWN_TO_MOVE_DELAY_MS, token);

                // Rechecked after each await, because key up or Reset may have ended the session
                // in the meantime.
                if (token.IsCancellationRequested || !_isTouching)
                    return;

                double centerX = _model.CenterPosition!.X;
                double centerY = _model.CenterPosition!.Y;
                double targetX = targetPoint.X;
                double targetY = targetPoint.Y;

                double dx = targetX - centerX;
                double dy = targetY - centerY;
                double distance = Math.Sqrt(dx * dx + dy * dy);

                // For a straight target the distance is 90, giving 18 steps. For a diagonal it is
                // about 63.64 × √2 ≈ 90, also 18 steps. Spaced 4 ms apart, the last move lands
                // about 68 ms after the first. A target at the center still gives 1 step.
                int steps = Math.Max(1, (int)(distance / STEP_DISTANCE));

                for (int step = 1; step <= steps; step++)
                {
                    if (token.IsCancellationRequested || !_isTouching)
                        return;

                    // Step 1 of 18 sits at t ≈ 0.056, about 5 units out. The last step lands
                    // exactly on the target.
                    double t = (double)step / steps;
                    double interpolatedX = centerX + dx * t;
                    double interpolatedY = centerY + dy * t;

                    var interpolatedPoint = new PointEx(interpolatedX, interpolatedY);
                    SendTouchMove(interpolatedPoint);

                    Log.Debug("Interpolated MOVE step {Step}/{Total}: ({X:F1}, {Y:F1})", 
                        step, steps, interpolatedX, interpolatedY);

                    // No delay follows the final step, so the method ends as soon as the target is
                    // reached.
                    if (step < steps)
                    {
                        await Task.Delay(INTERPOLATION_INTERVAL_MS, token);
                    }
                }
            }
            catch (TaskCanceledException) { }
        }

        /// <summary>
        /// Diagonal pairs are checked before single directions, and Up wins over Down, Left wins
        /// over Right. With Up and Down both held, the result is straight up. Up, Down and Left
        /// together give up-left.
        /// </summary>
        private PointEx GetCurrentDirectionPoint()
        {
            double centerX = _model.CenterPosition!.X;
            double centerY = _model.CenterPosition!.Y;
            double radius = JOYSTICK_RADIUS;
            // 0.7071 ≈ 1/√2 keeps diagonals on the same radius. 90 × 0.7071 ≈ 63.64, so the
            // diagonal offset is about (±63.64, ±63.64).
            double diagonalRadius = radius * 0.7071;

            if (_isUpPressed && _isLeftPressed)
            {
                return new PointEx(centerX - diagonalRadius, centerY - diagonalRadius);
            }
            else if (_isUpPressed && _isRightPressed)
            {
                return new PointEx(centerX + diagonalRadius, centerY - diagonalRadius);
            }
            else if (_isDownPressed && _isLeftPressed)
            {
                return new PointEx(centerX - diagonalRadius, centerY + diagonalRadius);
            }
            else if (_isDownPressed && _isRightPressed)
            {
                return new PointEx(centerX + diagonalRadius, centerY + diagonalRadius);
            }
            else if (_isUpPressed)
            {
                return new PointEx(centerX, centerY - radius);
            }
            else if (_isDownPressed)
            {
                return new PointEx(centerX, centerY + radius);
            }
            else if (_isLeftPressed)
            {
                return new PointEx(centerX - radius, centerY);
            }
            else if (_isRightPressed)
            {
                return new PointEx(centerX + radius, centerY);
            }
            else
            {
                return _model.CenterPosition!;
            }
        }

        /// <summary>
        /// All three senders truncate coordinates and size to int and use _currentTouchId, so the
        /// ID must be set before the session starts.
        /// </summary>
        private void SendTouchDown(PointEx point)
        {
            int x = (int)point.X;
            int y = (int)point.Y;
            int width = (int)_model.Width;
            int height = (int)_model.Height;

            bool result = _injectMultiTouchEvent(ACTION_DOWN, x, y, width, height, _currentTouchId);

            if (result)
            {
                Log.Information("Joystick ACTION_DOWN: TouchID={TouchId}, Center=({X}, {Y})", _currentTouchId, x, y);
            }
            else
            {
                Log.Warning("Joystick ACTION_DOWN failed: TouchID={TouchId}, Position=({X}, {Y})", _currentTouchId, x, y);
            }
        }

        private void SendTouchMove(PointEx point)
        {
            int x = (int)point.X;
            int y = (int)point.Y;
            int width = (int)_model.Width;
            int height = (int)_model.Height;

            bool result = _injectMultiTouchEvent(ACTION_MOVE, x, y, width, height, _currentTouchId);

            // Move results are logged at Debug only, whether they succeed or fail.
            Log.Debug("Joystick ACTION_MOVE: TouchID={TouchId}, Position=({X}, {Y}), Result={Result}", _currentTouchId, x, y, result);
        }

        private void SendTouchUp(PointEx point)
        {
            int x = (int)point.X;
            int y = (int)point.Y;
            int width = (int)_model.Width;
            int height = (int)_model.Height;

            bool result = _injectMultiTouchEvent(ACTION_UP, x, y, width, height, _currentTouchId);

            if (result)
            {
                Log.Information("Joystick ACTION_UP: TouchID={TouchId}, Position=({X}, {Y})", _currentTouchId, x, y);
            }
            else
            {
                Log.Warning("Joystick ACTION_UP failed: TouchID={TouchId}, Position=({X}, {Y})", _currentTouchId, x, y);
            }
        }

        /// <summary>
        /// Clears every flag even with no session open. ACTION_UP is sent only for an open session
        /// that has a last point.
        /// </summary>
        public void Reset()
        {
            CancelDelayedMove();
            
            if (_isTouching && _lastDirectionPoint != null)
            {
                Log.Information("Resetting Joystick, sending final ACTION_UP with TouchID={TouchId}", _currentTouchId);
                SendTouchUp(_lastDirectionPoint);
            }

            _isUpPressed = false;
            _isDownPressed = false;
            _isLeftPressed = false;
            _isRightPressed = false;
            _isTouching = false;
            _lastDirectionPoint = null;
            _pendingDirectionPoint = null;
            _currentTouchId = 0;
        }

        public int CurrentTouchId => _currentTouchId;
        public bool IsTouching => _isTouching;
        public JoystickKeyConfig KeyConfig => _keyConfig;

        /// <summary>
        /// This changes the model that the center and the size are read from. Offsets still use the
        /// fixed 90-unit radius.
        /// </summary>
        public void UpdateRenderSize(double newWidth, double newHeight)
        {
            _model.ScaleToNewSize(newWidth, newHeight);
        }
    }
}
