using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Xml;
using SELDANOR.Common;
using SELDANOR.Logger;
using SELDANOR.Tasks.Operations.Results;
using SELDANOR.Tasks.PowerShell;

namespace SELDANOR.Tasks.Operations
{
    public class RunPowerShellOperation : Operation
    {

        public PowerShellAttributes PowerShellInfo;


        public RunPowerShellOperation(XmlNode configuration, Task task) : base(configuration, task)
        {
        }
        public override BaseOperationResult Execute(Dictionary<string, Stream> psArgs = null) 
        {
            Result = new BaseOperationResult(this);

            string pSFile = PowerShellInfo.FilePath;
            
            if (string.IsNullOrEmpty(pSFile))
                throw new HandledException("FilePath .ps1 not found!");

            //using runspaces     
            Runspace space = RunspaceFactory.CreateRunspace(RunspaceConfiguration.Create());
            space.Open();
            //using pipeline, create one instance and send all commands at once
            using (Pipeline pipeline = space.CreatePipeline())
            {
                Command command = new Command(pSFile);
                //looping thru our arguments to be passed to PS script.
                foreach (Args arg in PowerShellInfo.Params ?? new List<Args>())
                {
                    //Command to pass to powershell
                    CommandParameter commandParameter = new CommandParameter("-"+arg.Name, arg.Value);
                    //adding the argument to our command line.
                    command.Parameters.Add(commandParameter);
                }

                try
                {
                    pipeline.Commands.Add(command);                    
                    Collection<PSObject> results = pipeline.Invoke();
                    foreach (PSObject result in results)
                    {
                        if (Convert.ToString(result).Contains("error"))
                        {
                            space.Close();
                            Log.Info(result.ToString());      
                            throw new HandledException(result.ToString());
                        }
                        else
                            Log.Info(result.ToString());                        
                    }                    
                    Log.Info($"The script {pSFile} has been succesfully run.");                    
                }
                catch (Exception ex)
                {                     
                    Log.Info(string.Format("PowerShell script error running: {0}", ex.Message));
                    Result.Exception = ex;                                        
                }
            }                
            space.Dispose();
            return Result;
        }
        //This is where the FilePath and Arguments nodes are read
        public override void ReadConfiguration()
        {
            if (PowerShellInfo == null)
            {
                PowerShellInfo = new PowerShellAttributes();
            }
            //reading the FilePath node
            XmlNode filepath = this.Configuration.SelectSingleNode("FilePath");
            if (filepath != null && !String.IsNullOrWhiteSpace(filepath.InnerText))
            {
                PowerShellInfo.FilePath = filepath.InnerText;
            }
            //checking if we have any arguments tagged by this node
            XmlNode arguments = this.Configuration.SelectSingleNode("//Arguments");
            if ( arguments != null && !String.IsNullOrWhiteSpace(arguments.InnerXml))
            {
                PowerShellInfo.Params = ReadArgs(this.Configuration.SelectSingleNode("//Arguments"));
            }
        }
        //reading our arguments for our PS1 files
        List<Args> ReadArgs(XmlNode nodeArg)
        {
            //creating a container to hold our arguments
            List<Args> listArgs =  new List<Args>();
            foreach (XmlNode xmlNode in nodeArg.ChildNodes)
            {
                if (xmlNode.NodeType != XmlNodeType.Element)
                    continue;
                //object to hold the name and value of our arguments
                Args args = new Args();
                //reading our name argument attribute
                XmlAttribute name = xmlNode.Attributes["Name"];            
                if (name != null && !String.IsNullOrWhiteSpace(name.Value))
                {
                    args.Name = name.Value;
                }
                //reading our value argument attribute
                XmlAttribute value = xmlNode.Attributes["Value"];
                if (value != null && !String.IsNullOrWhiteSpace(value.Value))
                {                    
                    args.Value = value.Value ;
                }
                //adding our attributes name and value to our Object   
                Args addArgs = new Args
                {
                    Name = args.Name,
                    Value = args.Value
                };
                //adding it to our container
                listArgs.Add(addArgs);
            }
            //return our container holding the Name and Value pairs of the Argument nodes
            return listArgs;
        }

    }
}
