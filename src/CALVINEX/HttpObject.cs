/*
 * Holds an id, an HttpWebRequest and a countdown timer for one pending HTTP call. Callers lower
 * the timer through Update and abort the request through Dispose.
 */
using System.Net;
using UnityEngine;

namespace CALVINEX
{
    public class HttpObject
    {
        private string m_Id;
        private HttpWebRequest m_Request;
        private float m_Timer;
        private string m_UUID;

        public HttpObject(string id, HttpWebRequest request, float time)
        {
            m_Id = id;
            m_Request = request;
            m_Timer = time;
        }

        public string Id
        {
            get
            {
                return m_Id;
            }
        }


        public HttpWebRequest Request
        {
            get
            {
                return m_Request;
            }
        }

        public float Timer
        {
            get
            {
                return m_Timer;
            }
        }

        public string UUID
        {
            get
            {
                return m_UUID;
            }

            set
            {
                m_UUID = value;
            }
        }

        /// <summary>
        /// Subtracts the elapsed time. Nothing clamps the timer, so it can go below zero, and
        /// nothing here acts when it does.
        /// </summary>
        public void Update(float time)
        {
            m_Timer -= time;
        }

        public void Dispose()
        {
            // With no request set, Dispose does nothing; otherwise it aborts the request.
            if( m_Request != null)
            {
                m_Request.Abort();
            }
        }
    }
}
