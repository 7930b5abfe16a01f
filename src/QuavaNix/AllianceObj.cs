/*
 * Drives a gate that lets medical-task patients in. Each frame it checks for a current medical
 * ship task. While that task's type is 1 and fewer medical patients exist than its mNum, it spawns
 * one patient every medicalTaskPatientTime seconds and plays the Open animation. When there is no
 * task, spawning is banned, or the quota is met, it starts CloseDoor, which plays Close after 3
 * seconds, and isOpen keeps that coroutine from starting every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuavaNix
{
    //我们小队的大门
    public class AllianceObj : MonoBehaviour
    {
        public Anim2DController mController;

        private int _openLevel;

        private bool isOpen = true;
        
        /// <summary>
        /// Starts far above any interval so the first patient spawns on the first qualifying frame.
        /// </summary>
        private float timeCounter = 99999;

        public static AllianceObj instance;

        private void Start()
        {
            instance = this;
        }

        void Update()
        {
            if(MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne() != null && PatientManager.banPatientSpawn == false)
            {
                if(MedicalShipManager.GetInstance().GetMedicakShipConfigNowById() != null)
                {
                    MedicakShipTaskInfo mTask = MedicalShipManager.GetInstance().GetMedicakShipTaskInfoNowOne();
                    MedicakShipConfig mConfig = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mTask.mTaskId);

                    // Tasks of any other type do nothing here, leaving the gate in whatever state
                    // it was.
                    if(mConfig.mType == 1)
                    {
                        if(MedicalShipManager.GetInstance().GetMedicakShipConfigNowById().mNum > MedicalShipManager.GetInstance().GetMedicalPatientNum())
                        {
                            // Re-arms the close path so a later met quota or the end of the task
                            // closes the door again.
                            isOpen = true;
                            timeCounter += Time.deltaTime;

                            if(timeCounter >= GlobalConfig.GetInstance().medicalTaskPatientTime)
                            {
                                timeCounter = 0;
                                PatientManager.GetInstance().CreateMedicalTaskPatient();

                                mController.ChangeState(QuavaNix.Anim2DState.Open);
                            }
                        }
                        else
                        {
                            if(isOpen == true)
                            {
                                StartCoroutine(CloseDoor());
                            }
                        }
                    }
                }
            }
            else
            {
                if(isOpen == true)
                {
                    StartCoroutine(CloseDoor());
                }
            }
        }

        IEnumerator CloseDoor()
        {
            // Cleared before the wait so Update, now seeing isOpen false, does not start another
            // coroutine on the following frames.
            isOpen = false;

            yield return new WaitForSeconds(3f);

            mController.ChangeState(QuavaNix.Anim2DState.Close);
        }

        private void OnDestroy()
        {

        }
    }
}
