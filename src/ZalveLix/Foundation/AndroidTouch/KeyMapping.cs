/*
 * Turns keyboard presses into Android multi-touch injections by building one optional
 * VirtualJoystick and a KeyTouch per key model from a list of KeyMappingModel. Each load first
 * clears the previous services, then hands out fixed touch IDs in order: four to the joystick if
 * one exists, then one per key service. Key down, key up, reset and resize calls fan out to the
 * joystick and to every key service. All services share the single injection callback passed to
 * the constructor. A load must happen before key events do anything, because both collections
 * start empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Serilog;
using ZalveLix.Models;

namespace ZalveLix.Foundation.AndroidTouch
{
    public class KeyMapping
    {
        private readonly List<KeyTouch> _keyServices;
        /// <summary>
        /// Null whenever no Type 2 model was loaded; HasJoystick and every fan-out call test or
        /// null-guard it.
        /// </summary>
        private VirtualJoystick _joystickService;
        /// <summary>
        /// Arguments are passed in the order the services use: action, x, y, width, height, touch
        /// ID. The bool result is only logged by the services.
        /// </summary>
        private readonly Func<int, int, int, int, int, int, bool> _injectMultiTouchEvent;

        public KeyMapping(Func<int, int, int, int, int, int, bool> injectMultiTouchEvent)
        {
            _injectMultiTouchEvent = injectMultiTouchEvent ?? throw new ArgumentNullException(nameof(injectMultiTouchEvent));
            _keyServices = new List<KeyTouch>();
        }

        /// <summary>
        /// The keyMappings dictionary is indexed by position among the Type 1 models only, not the
        /// full list. With models [Key, Joystick, Key], index 0 is the first Key and index 1 is the
        /// second. A null models list throws on Count, and an empty one leaves everything cleared.
        /// </summary>
        public void LoadFromModels(List<KeyMappingModel> models, Dictionary<int, Key> keyMappings = null)
        {
            // Clearing first sends ACTION_UP for any key or joystick still held, so a reload does
            // not leave a touch stuck down on the device.
            Clear();

            if (models.Count == 0)
            {
                Log.Warning("No key mapping models to load");
                return;
            }

            // IDs start at 1. With a joystick and three mapped keys, the joystick gets 1 to 4 and
            // the keys get 5, 6 and 7. Without a joystick, the keys start at 1.
            int fixedTouchId = 1;

            var joystickModels = models.Where(m => m.Type == 2).ToList();
            if (joystickModels.Count > 1)
            {
                Log.Warning("Multiple joystick models found, only the first one will be used");
            }

            if (joystickModels.Count > 0)
            {
                int upId = fixedTouchId++;
                int downId = fixedTouchId++;
                int leftId = fixedTouchId++;
                int rightId = fixedTouchId++;
                
                // Only the first Type 2 model is used. Its constructor throws if the model lacks
                // any of the nine positions, and that exception escapes this method.
                _joystickService = new VirtualJoystick(joystickModels[0], _injectMultiTouchEvent, upId, downId, leftId, rightId);
                Log.Information("Joystick service loaded with keys: Up={Up}(id={UpId}), Down={Down}(id={DownId}), Left={Left}(id={LeftId}), Right={Right}(id={RightId})", 
                    _joystickService.KeyConfig.UpKey, upId,
                    _joystickService.KeyConfig.DownKey, downId,
                    _joystickService.KeyConfig.LeftKey, leftId,
                    _joystickService.KeyConfig.RightKey, rightId);
            }

            var keyModels = models.Where(m => m.Type == 1).ToList();
            for (int i = 0; i < keyModels.Count; i++)
            {
                var model = keyModels[i];

                // A skipped model consumes no touch ID, because the counter only advances inside
                // the constructor call below.
                if (keyMappings == null || !keyMappings.TryGetValue(i, out var mappedKey))
                {
                    Log.Warning("No key mapping provided for key model at index {Index}, skipping", i);
                    continue;
                }

                // If a model has a null CenterPosition, KeyTouch throws here. Services added
                // before it stay in the list.
                var keyService = new KeyTouch(model, mappedKey, _injectMultiTouchEvent, fixedTouchId++);
                _keyServices.Add(keyService);
            }

            Log.Information("KeyMappingService loaded: Joystick={HasJoystick}, Keys={KeyCount}",
                _joystickService != null, _keyServices.Count);
        }

        /// <summary>
        /// Same ID layout as LoadFromModels, but each key takes its key from the model's own
        /// MappedKey, so no Type 1 model is skipped.
        /// </summary>
        public void LoadFromModelsWithKeyInfo(List<KeyMappingModel> models)
        {
            Clear();

            if (models.Count == 0)
            {
                Log.Warning("No key mapping models to load");
                return;
            }

            int fixedTouchId = 1;

            var joystickModels = models.Where(m => m.Type == 2).ToList();
            if (joystickModels.Count > 1)
            {
                Log.Warning("Multiple joystick models found, only the first one will be used");
            }

            if (joystickModels.Count > 0)
            {
                int upId = fixedTouchId++;
                int downId = fixedTouchId++;
                int leftId = fixedTouchId++;
                int rightId = fixedTouchId++;
                
                _joystickService = new VirtualJoystick(joystickModels[0], _injectMultiTouchEvent, upId, downId, leftId, rightId);
                Log.Information("Joystick service loaded with keys: Up={Up}(id={UpId}), Down={Down}(id={DownId}), Left={Left}(id={LeftId}), Right={Right}(id={RightId})", 
                    _joystickService.KeyConfig.UpKey, upId,
                    _joystickService.KeyConfig.DownKey, downId,
                    _joystickService.KeyConfig.LeftKey, leftId,
                    _joystickService.KeyConfig.RightKey, rightId);
            }

            var keyModels = models.Where(m => m.Type == 1).ToList();
            foreach (var model in keyModels)
            {
                var keyService = new KeyTouch(model, model.MappedKey, _injectMultiTouchEvent, fixedTouchId++);
                _keyServices.Add(keyService);
            }

            Log.Information("KeyMappingService loaded: Joystick={HasJoystick}, Keys={KeyCount}",
                _joystickService != null, _keyServices.Count);
        }

        /// <summary>
        /// The joystick check and the key loop are independent. A key bound both as a joystick
        /// direction and as a key service drives both. Each KeyTouch ignores keys it is not bound
        /// to.
        /// </summary>
        public void HandleKeyDown(Key key)
        {
            if (_joystickService != null && _joystickService.IsJoystickKey(key))
            {
                _joystickService.HandleKeyDown(key);
            }

            foreach (var keyService in _keyServices)
            {
                keyService.HandleKeyDown(key);
            }
        }

        public void HandleKeyUp(Key key)
        {
            if (_joystickService != null && _joystickService.IsJoystickKey(key))
            {
                _joystickService.HandleKeyUp(key);
            }

            foreach (var keyService in _keyServices)
            {
                keyService.HandleKeyUp(key);
            }
        }

        /// <summary>
        /// Releases held touches but keeps the loaded services, so they can be pressed again
        /// afterwards.
        /// </summary>
        public void Reset()
        {
            _joystickService?.Reset();

            foreach (var keyService in _keyServices)
            {
                keyService.Reset();
            }

            Log.Information("All key mapping services reset");
        }

        /// <summary>
        /// Reset must run before the references are dropped, otherwise held touches would never get
        /// their ACTION_UP.
        /// </summary>
        public void Clear()
        {
            Reset();
            _joystickService = null;
            _keyServices.Clear();
            Log.Information("All key mapping services cleared");
        }

        public VirtualJoystick JoystickService => _joystickService;
        /// <summary>
        /// AsReadOnly wraps the live list, so a reference held by a caller reflects later loads and
        /// clears.
        /// </summary>
        public IReadOnlyList<KeyTouch> KeyServices => _keyServices.AsReadOnly();
        public bool HasJoystick => _joystickService != null;
        public int KeyCount => _keyServices.Count;

        /// <summary>
        /// Each service rescales its own model. The new size reaches the device only through the
        /// coordinates of later events.
        /// </summary>
        public void UpdateRenderSize(double newWidth, double newHeight)
        {
            _joystickService?.UpdateRenderSize(newWidth, newHeight);

            foreach (var keyService in _keyServices)
            {
                keyService.UpdateRenderSize(newWidth, newHeight);
            }
        }
    }
}
