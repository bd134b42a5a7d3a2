/*
 * Holds one trader's saved state as public fields and writes it out as XML, either as a string
 * through Utility.Obj2Xml or directly to a file. Both paths first stamp the save time and machine
 * name, so the output records when and where it was produced.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using OpenQuant.API;
using DrameTro.OQ.Common;
using DrameTro.OQ.Pairs;

namespace DrameTro.OQ.GSP
{
  /// <summary> 每个交易员私有的数据结构 </summary>
  public class GeneralTraderData
  {
    public TraderParam TraderParam;
    public PairParam PairParam;
    public Statistics Statistics;
    public ContractList Contracts;
    public SubTraderManager SubTraders;
    public DateTime LastSaveTime;
    public string LastSaveMachine;

    /// <summary> 初始化 </summary>
    public GeneralTraderData()
    {
      ;
    }

    /// <summary> 序列化自身为Xml字符串 </summary>
    /// <returns></returns>
    public String ToXML()
    {
      // Stamped before serializing so the timestamp and machine name land inside the XML being
      // produced.
      this.LastSaveTime = Clock.Now;
      this.LastSaveMachine = System.Environment.MachineName;
      return Utility.Obj2Xml<GeneralTraderData>(this);
    }

    /// <summary> 序列化自身为Xml文件 </summary>
    /// <param name="fileName">保存的Xml文件名，一般应该是~/OQData/Q订阅者账户名_策略名_合约名.xml</param>
    public void ToXMLFile(string fileName)
    {
      this.LastSaveTime = Clock.Now;
      this.LastSaveMachine = System.Environment.MachineName;
      XmlSerializer s = new XmlSerializer(typeof(GeneralTraderData));
      // FileMode.Create truncates any existing file, and FileShare.Read lets other readers open it
      // while the write is in progress.
      using (Stream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
      {
        s.Serialize(fs, this);
      }
    }
  }

}
