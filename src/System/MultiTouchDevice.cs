/*
 * Reads Unity input once per frame as CustomInput objects and passes the list to every registered
 * detector, which may call OnTouchStart to raise TouchStart. On Android and iPhone, each active
 * touch becomes one entry carrying its finger id. On other platforms, the list holds two entries:
 * the left mouse button as id 0 and the Space key as id 1. Mouse and key readings keep the
 * previous reading so they can compute deltas. Awake removes any duplicate of the singleton, and
 * Start registers the MultiTouchDetector on the same object.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Game.System
{
        /// <summary>
        /// Carries the CustomInput that triggered TouchStart to the event's handlers.
        /// </summary>
        public class CustomInputEventArgs : global::System.EventArgs
        {
                public CustomInputEventArgs(CustomInput input)
                {
                        Input = input;
                }
        
                public CustomInput Input{get; private set;}
        }


        /// <summary>
        /// RequireComponent makes Unity add a MultiTouchDetector, so GetComponent in Start finds
        /// one.
        /// </summary>
        [RequireComponent(typeof(MultiTouchDetector))]
        public class MultiTouchDevice : SingletonMonoBehaviour<MultiTouchDevice>
        {
            
                List<IMultiGestureDetector> Detectors = new List<IMultiGestureDetector>();

	
                public event global::System.EventHandler<CustomInputEventArgs> TouchStart;

                public void OnTouchStart(CustomInput input)
                {
                        // Raising is skipped when no handler is subscribed. Handlers receive this
                        // component's GameObject as the sender.
                        if(TouchStart != null)
                        {
                                TouchStart(base.gameObject, new CustomInputEventArgs(input));
                        }
                }


                /// <summary>
                /// Previous readings from InputOfMouse and InputOfKey. They are null until the
                /// first read, so the first readings have zero delta time and zero mouse delta.
                /// </summary>
                CustomInput lastMouseInput=null;
                CustomInput lastKeyInput=null;
                

                static bool IsTouchPlatform
                {
                        get{
                                var platform = UnityEngine.Application.platform;

                                // Only Android and iPhone count as touch platforms; every other
                                // platform, including the listed consoles, takes the mouse and key
                                // path.
                                switch(platform){
                                case RuntimePlatform.Android:
                                case RuntimePlatform.IPhonePlayer:
                                        return true;
                                case RuntimePlatform.PS3:
                                case RuntimePlatform.XBOX360:
                                default:
                                        return false;
                                }
                        }
                }

                List<CustomInput>  InputOfTouches
                {
                        get{
                                var customInputs = new List<CustomInput>();
                                var touches = Input.touches;
                                foreach(var t in touches)
                                {
                                        var customInput = new CustomInput(){
                                                Time = Time.time,
                                                ScreenPosition = t.position,
                                                DeltaPosition = t.deltaPosition,
                                                                TouchId = t.fingerId,
                                                DeltaTime = t.deltaTime
                                        };
                                        // Stationary touches count as drags and Canceled counts as
                                        // a release, so each touch gets at most one flag.
                                        switch(t.phase){
                                        case TouchPhase.Began://touchStart
                                                customInput.IsDown = true;
                                                break;
                                        case TouchPhase.Moved:
                                        case TouchPhase.Stationary://same to move
                                                customInput.IsDrag = true;
                                                break;
                                        case TouchPhase.Ended://move->end
                                        case TouchPhase.Canceled://otherinput
                                                customInput.IsUp = true;
                                                break;
                                        }
                                        customInputs.Add(customInput);
                                }
                                return customInputs;
                        }
                }

                List<CustomInput> InputOfMouseAndKey
                {
                        get{
                                var customInputs = new List<CustomInput>();
                                // The mouse comes first, so its TouchId 0 is also list index 0. A
                                // detector with DetectionCount 1 sees only the mouse.
                                customInputs.Add(InputOfMouse);
                                customInputs.Add(InputOfKey);
                                return customInputs;
                        }
                        
                }

                CustomInput InputOfMouse
                {
                        get{

                                var customInput = new CustomInput(){
                                        Time = Time.time,
                                        ScreenPosition = Input.mousePosition,
                                                        TouchId = 0,
                                };
                                
                                // Reading this property overwrites lastMouseInput, so it should be
                                // read once per frame. A second read in the same frame gives zero
                                // delta position and zero delta time.
                                if(lastMouseInput!=null){
                                        customInput.DeltaPosition = Input.mousePosition - lastMouseInput.ScreenPosition;
                                        customInput.DeltaTime  = Time.time - lastMouseInput.Time;
                                }
                                if(Input.GetMouseButtonDown(0)){
                                        customInput.IsDown=true;
                                        // The press frame reports no movement; the next frame's
                                        // delta is measured from the press position.
                                        customInput.DeltaPosition=Vector3.zero;
                                }else if(Input.GetMouseButtonUp(0)){
                                        customInput.IsUp=true;
                                }else if(Input.GetMouseButton(0)) {
                                        customInput.IsDrag=true;
                                }
                                
                                lastMouseInput = customInput;
                                return customInput;
                        }
                }

                CustomInput InputOfKey
                {
                        get{
                                var customInput = new CustomInput(){
                                        Time = Time.time,
                                        ScreenPosition = Vector3.zero,
                                        DeltaPosition = Vector3.zero,
                                        TouchId = 1,
                                };
                                if(lastKeyInput!=null){
                                        customInput.DeltaTime = Time.time - lastKeyInput.Time;
                                }
                                // Only the frame Space goes down is flagged; holding or releasing
                                // the key sets no flag.
                                if(Input.GetKeyDown(KeyCode.Space)){
                                        customInput.IsDown=true;
                                }
                                
                                lastKeyInput = customInput;
                                return customInput;
                        }
                }


                void Awake()
                {
                        //Singleton化
                        if (this != SingletonMonoBehaviour<MultiTouchDevice>.Instance) {
                                // A MultiTouchDevice that is not the singleton instance removes
                                // itself, leaving its GameObject in place, and skips the rest of
                                // Awake.
                                Destroy (this);
                                return;
                        }
                }

                void Start()
                {
                        // Only the MultiTouchDetector on this GameObject is registered.
                        Detectors.Add(GetComponent<MultiTouchDetector>());
                }

                void Update()
                {
                        // The same list instance goes to every detector, so a detector that
                        // changes the list affects the detectors after it.
                        var inputs = IsTouchPlatform ? InputOfTouches : InputOfMouseAndKey;

                        for(int i = 0; i < Detectors.Count; i++){
                                Detectors[i].Enqueue(inputs);
                        }
                }
        }
}
