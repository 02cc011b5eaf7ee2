/*
 * Collects test steps and test data for one result and turns the whole object into a JSON string,
 * optionally gzip-compressed and Base64-encoded. Steps and data sit in lists that are created on
 * the first Add call or array assignment. The array properties copy the lists out for
 * serialization and replace their contents on deserialization. failure_step walks the steps to
 * report the first one that did not pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.IO;
using System.IO.Compression;

namespace TMS.Client.API.Impl
{
    [DataContract]
    public class DetailResults : IDetailResults
    {
        /// <summary>
        /// Stays null until first used; while it is null, Steps returns null and
        /// EmitDefaultValue=false leaves it out of the JSON.
        /// </summary>
        protected List<ITestStep> StepList = null;
        protected List<ITestData> TestDataList = null;

        [DataMember(Order = 0, EmitDefaultValue=false)]
        public ITestStep[] Steps
        {
            get { return (StepList == null)? null : StepList.ToArray(); }
            set
            {
                if (StepList == null)
                {
                    StepList = new List<ITestStep>();
                }
                else
                {
                    StepList.Clear();
                }

                // Replaces the earlier contents rather than appending; a null value makes AddRange
                // throw.
                StepList.AddRange(value);
            }
        }

        [DataMember(Order = 1, EmitDefaultValue=false)]
        public ITestData[] TestData
        {
            get {
                return (TestDataList == null)? null : TestDataList.ToArray();
            }
            set
            {
                if (TestDataList == null)
                {
                    TestDataList = new List<ITestData>();
                }
                else
                {
                    TestDataList.Clear();                        
                }

                TestDataList.AddRange(value);
            }
        }

        /// <summary>
        /// Not a DataMember, so it is never serialized. Gives "name &lt; inner" for the first step
        /// whose result is neither Passed nor Done. For example, a step "Boot" whose failure_step
        /// is "Flash" gives "Boot &lt; Flash"; with no such step the result is empty.
        /// </summary>
        public string failure_step
        {
            get
            {
                if (StepList != null)
                {
                    foreach (ITestStep step in StepList)
                    {
                        if (!step.result.Equals("Passed") &&
                            !step.result.Equals("Done") &&
                            !step.result.Equals("Passed"))
                        {
                            return string.Format("{0} < {1}", step.name, step.failure_step);
                        }
                    }
                    return string.Empty;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public void AddStep(ITestStep Step)
        {
            if (StepList == null)
            {
                StepList = new List<ITestStep>();
            }
            StepList.Add(Step);
        }

        public void AddTestData(ITestData TestData)
        {
            if (TestDataList == null)
            {
                TestDataList = new List<ITestData>();
            }
            TestDataList.Add(TestData);
        }
        
        public virtual string ToJson(bool Compress = false)
        {                        
            return ToJson(this.GetType(), Compress);
        }
        /// <summary>
        /// ObjType picks the contract the serializer writes, so a derived class can pass its own
        /// type; TmsSerializerSettings supplies the shared settings.
        /// </summary>
        protected string ToJson(Type ObjType, bool Compress = false)
        {
            string SerializedString = string.Empty;
            MemoryStream ms = new MemoryStream();

            DataContractJsonSerializer Json = new DataContractJsonSerializer(ObjType,TmsSerializerSettings.Settings);

            if (Compress)
            {
                // leaveOpen is true, so disposing the GZipStream flushes the compressed trailer
                // into ms without closing it, and ms is still read below.
                using (GZipStream CompressStream = new GZipStream(ms, CompressionMode.Compress, true))
                {
                    Json.WriteObject(CompressStream, this);
                }
            }
            else
            {
                Json.WriteObject(ms, this);
            }

            // Rewinds for the StreamReader; ToArray reads the whole buffer whatever the position.
            ms.Seek(0, SeekOrigin.Begin);

            if (Compress)
            {
                SerializedString = Convert.ToBase64String(ms.ToArray());
            }
            else
            {
                SerializedString = new StreamReader(ms, Encoding.UTF8).ReadToEnd();
            }

            ms.Close();

            return SerializedString;
        }
    }
}
