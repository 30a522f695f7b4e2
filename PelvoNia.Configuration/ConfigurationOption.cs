/*
 * Holds the configuration file path, which defaults to appConfig.json in the working directory at
 * construction.
 */
namespace PelvoNia.Configuration;
public class ConfigurationOption
{
   private string relativePath=Path.Combine(Directory.GetCurrentDirectory(),"appConfig.json");
   public string ConfigurationPath{
    get {return relativePath;}
    set { relativePath=value;}
   }

}
