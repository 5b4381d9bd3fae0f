/*
 * Turns joystick input into forces on a rigidbody boat each frame: R2 thrusts and L2 brakes along
 * the hull's forward direction turned by the horizontal axis, both applied at forcePosition so an
 * off-centre force also turns the hull. Velocity is then eased toward its forward part to damp
 * sideways drift, and the camera's roll follows the hull.
 */
using UnityEngine;

namespace WaterWays{
    public class BoatScript : MonoBehaviour
    {
        [SerializeField]
        private Transform cam;
        [SerializeField]
        private Rigidbody rb;

        public Transform forcePosition;

        public float maxAcceleration;
        public float maxDeceleration;
        public float maxSteeringAngle;
        Vector3 accelerationVector;
        Vector3 decelerationVector;

        // Start is called before the first frame update
        void Start()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
            float r2 = Input.GetAxisRaw("JoystickR2");
            float l2 = Input.GetAxisRaw("JoystickL2");
            float xAxis = Input.GetAxisRaw("Horizontal");
            float zAxis = Input.GetAxisRaw("Vertical");

            accelerationVector = transform.forward;
            decelerationVector = transform.forward;
            // The horizontal axis in [-1,1] turns the direction about world up by up to
            // maxSteeringAngle degrees either way.
            accelerationVector = Quaternion.AngleAxis(-xAxis * maxSteeringAngle, Vector3.up) * accelerationVector;
            decelerationVector = Quaternion.AngleAxis(-xAxis * maxSteeringAngle, Vector3.up) * decelerationVector;         
            
            // Cosine of the steering angle, so thrust falls off as the turn grows: 30 degrees
            // gives about 0.87.
            float dot = Vector3.Dot(accelerationVector.normalized, transform.forward);
            rb.AddForceAtPosition(accelerationVector * 5f * maxAcceleration * dot * r2 * Time.deltaTime, forcePosition.position);

            rb.AddForceAtPosition(decelerationVector * 3.5f * -l2 * maxDeceleration * Time.deltaTime, forcePosition.position);    

            if(Input.GetButton("Joystick Button 3")){
                // Extra thrust only while R2 is above zero, applied straight ahead and unsteered.
                rb.AddForceAtPosition(transform.forward * maxAcceleration * (r2 > 0 ? 1 : 0) * 5 * Time.deltaTime, forcePosition.position);
                Debug.Log("Nitrousss!!!");
            }

            // At 60 fps t is 0.25, so a quarter of the sideways velocity goes each frame; Lerp
            // clamps t at 1 below 15 fps.
            rb.velocity = Vector3.Lerp(rb.velocity, Vector3.Project(rb.velocity, transform.forward), 15 * Time.deltaTime);

            if(Input.GetButton("Joystick Button 2")){
                Debug.Log("Button 2");
                rb.AddForceAtPosition(Vector3.Project(rb.velocity, transform.right) * 0.2f * maxAcceleration * Time.deltaTime, forcePosition.position);
                rb.velocity *= 0.99f;
            }
            
            cam.rotation = Quaternion.Euler(90, 0, - rb.rotation.eulerAngles.z);
        }

        private void OnDrawGizmosSelected() {
            Gizmos.DrawSphere(transform.position + forcePosition.position, 0.5f);      

            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(forcePosition.position, forcePosition.position + -accelerationVector);      
        }

    }
}
