/*
 * Describes one computer as a single object: its system identity, bitness, creation time and MAC
 * address, plus one list per hardware kind. The MaxLength attributes cap each identity string at
 * 128 characters when validated or mapped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace torveNex.Web.nordeTiaServer
{
    public class ComputerDto
    {
        public int Id { get; set; }
        [MaxLength(128)]
        public string SystemVersion { get; set; }
        [MaxLength(128)]
        public string SystemName { get; set; }
        [MaxLength(128)]
        public string SystemId { get; set; }
        public int OperatingSystemBit { get; set; }
        public DateTimeOffset CreatedTime { get; set; }
        [MaxLength(128)]
        public string MacAddress { get; set; }

        /// <summary>
        /// These lists have no initializer, so each stays null until it is assigned.
        /// </summary>
        public List<DramDto> Drams { get; set; }
        public List<DiskDto> Disks { get; set; }
        public List<GraphicsCardDto> GraphicsCards { get; set; }
        public List<MainBoardDto> MainBoards { get; set; }
        public List<MonitorDto> Monitors { get; set; }
        public List<NetworkCardDto> NetworkCards { get; set; }
        public List<ProcessorDto> Processors { get; set; }
    }
}
