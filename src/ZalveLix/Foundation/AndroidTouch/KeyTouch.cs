/*
 * Binds one keyboard key to a fixed touch point. Key down injects ACTION_DOWN at the model's
 * center, and the matching key up injects ACTION_UP at the same spot with the same touch ID. A
 * pressed flag filters out repeated downs and unmatched ups, so each touch gets exactly one down
 * and one up. Reset releases a held touch, and validation in the constructor rejects any model
 * that is not Type 1 or has no center.
 */
using System;
using System.Windows.Input;
using Serilog;
using ZalveLix.Models;

namespace ZalveLix.Foundation.AndroidTouch
{
    public class KeyTouch
    {
        private readonly KeyMappingModel _model;
        private readonly Func<int, int, int, int, int, int, bool> _injectMultiTouchEvent;
        private readonly Key _mappedKey;
        private readonly int _fixedTouchId;
        /// <summary>
        /// True between a sent ACTION_DOWN and its ACTION_UP. It is set before sending, so a failed
        /// injection still counts as pressed.
        /// </summary>
        private bool _isPressed;

        /// <summary>
        /// These values go as the first callback argument. ACTION_MOVE is never sent by this class.
        /// </summary>
        public const int ACTION_DOWN = 0;
        public const int ACTION_UP = 1;
        public const int ACTION_MOVE = 2;

        public KeyTouch(KeyMappingModel model, Key mappedKey, Func<int, int, int, int, int, int, bool> injectMultiTouchEvent, int fixedTouchId)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            _mappedKey = mappedKey;
            _injectMultiTouchEvent = injectMultiTouchEvent ?? throw new ArgumentNullException(nameof(injectMultiTouchEvent));
            _fixedTouchId = fixedTouchId;
            _isPressed = false;

            // Validation runs last, so an invalid model throws out of the constructor and no
            // instance is produced.
            ValidateModel();
        }

        private void ValidateModel()
        {
            if (_model.Type != 1) // Key
            {
                Log.Error("KeyMappingModel Type must be 1 (Key), but got {Type}", _model.Type);
                throw new ArgumentException("KeyMappingModel Type must be 1 (Key)", nameof(_model));
            }

            if (_model.CenterPosition == null)
            {
                Log.Error("CenterPosition cannot be null for Key type");
                throw new ArgumentException("CenterPosition cannot be null", nameof(_model));
            }

            // A zero or negative size only logs a warning. Those values are still cast and sent
            // with every event.
            if (_model.Width <= 0 || _model.Height <= 0)
            {
                Log.Warning("Model Width or Height is invalid: Width={Width}, Height={Height}",
                    _model.Width, _model.Height);
            }

            Log.Information("KeyTouchService initialized for Key={Key}, Width={Width}, Height={Height}",
                _mappedKey, _model.Width, _model.Height);
        }

        public void HandleKeyDown(Key key)
        {
            // Held keys repeat KeyDown events. The _isPressed check turns every repeat after the
            // first into a no-op, so the device sees one ACTION_DOWN per physical press.
            if (key != _mappedKey || _isPressed)
            {
                return;
            }

            _isPressed = true;
            SendTouchDown();
            Log.Debug("Key {Key} pressed, TouchID={TouchId}", _mappedKey, _fixedTouchId);
        }

        public void HandleKeyUp(Key key)
        {
            // A KeyUp without a matching down, such as one that arrives after Reset, sends
            // nothing.
            if (key != _mappedKey || !_isPressed)
            {
                return;
            }

            _isPressed = false;
            SendTouchUp();
            Log.Debug("Key {Key} released, TouchID={TouchId}", _mappedKey, _fixedTouchId);
        }

        /// <summary>
        /// Sends ACTION_UP only if a touch is open. Calling this twice is harmless because the flag
        /// is cleared.
        /// </summary>
        public void Reset()
        {
            if (_isPressed)
            {
                Log.Information("Resetting Key[{Key}], sending final ACTION_UP with TouchID={TouchId}",
                    _mappedKey, _fixedTouchId);
                SendTouchUp();
            }
            _isPressed = false;
        }

        private void SendTouchDown()
        {
            // Casting to int truncates toward zero, so a center of (100.9, 200.4) is injected as
            // (100, 200). The up event recomputes the same values, so the touch does not move
            // between down and up.
            int x = (int)_model.CenterPosition!.X;
            int y = (int)_model.CenterPosition!.Y;
            int width = (int)_model.Width;
            int height = (int)_model.Height;

            // A false result is only logged. _isPressed is already true, so the following KeyUp
            // still sends ACTION_UP.
            bool result = _injectMultiTouchEvent(ACTION_DOWN, x, y, width, height, _fixedTouchId);

            if (result)
            {
                Log.Information("Key[{Key}] ACTION_DOWN: TouchID={TouchId}, Position=({X}, {Y})",
                    _mappedKey, _fixedTouchId, x, y);
            }
            else
            {
                Log.Warning("Key[{Key}] ACTION_DOWN failed: TouchID={TouchId}, Position=({X}, {Y})",
                    _mappedKey, _fixedTouchId, x, y);
            }
        }

        private void SendTouchUp()
        {
            int x = (int)_model.CenterPosition!.X;
            int y = (int)_model.CenterPosition!.Y;
            int width = (int)_model.Width;
            int height = (int)_model.Height;

            bool result = _injectMultiTouchEvent(ACTION_UP, x, y, width, height, _fixedTouchId);

            if (result)
            {
                Log.Information("Key[{Key}] ACTION_UP: TouchID={TouchId}, Position=({X}, {Y})",
                    _mappedKey, _fixedTouchId, x, y);
            }
            else
            {
                Log.Warning("Key[{Key}] ACTION_UP failed: TouchID={TouchId}, Position=({X}, {Y})",
                    _mappedKey, _fixedTouchId, x, y);
            }
        }

        public Key MappedKey => _mappedKey;
        public bool IsPressed => _isPressed;
        public int CurrentTouchId => _fixedTouchId;

        /// <summary>
        /// Scaling changes the model that later down and up events read. A touch that is held
        /// during the resize may be released at different coordinates than where it went down.
        /// </summary>
        public void UpdateRenderSize(double newWidth, double newHeight)
        {
            _model.ScaleToNewSize(newWidth, newHeight);
        }
    }
}
