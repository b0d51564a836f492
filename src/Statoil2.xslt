<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the raw document built by Statoil2LoadAndParse, and the one built by Statoil3LoadAndParse
  (which uses the same writers), into the "Crudes" document that ParseToAssayManager reads. The
  parsers already lay out Crude, BulkProperty, Cut (IBP, FBP, one P child per cut),
  BulkLightEndInfo, GCInput and DistillationInput; here the element names they make from the
  sheet labels ("Density at 15 °C" becomes Density with ParameterValue 15) become host property
  names, the sheet's unit and basis words become host unit words, and component names become
  host component labels. A label with no host property keeps its own name.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes"/>

  <xsl:variable name="lower" select="'abcdefghijklmnopqrstuvwxyz'"/>
  <xsl:variable name="upper" select="'ABCDEFGHIJKLMNOPQRSTUVWXYZ'"/>

  <!-- Everything not matched below is copied unchanged. -->
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>

  <!-- One whole-crude or cut property: the label's name part, compared in lower case. -->
  <xsl:template match="BulkProperty/* | Crude/Cut/*[not(self::IBP or self::FBP)]">
    <xsl:variable name="n" select="translate(name(), $upper, $lower)"/>
    <xsl:variable name="by">
      <xsl:choose>
        <xsl:when test="contains(translate(@Unit, $upper, $lower), 'vol') or contains($n, 'vol')">ByVol</xsl:when>
        <xsl:otherwise>ByWt</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:variable name="host">
      <xsl:choose>
        <xsl:when test="starts-with($n, 'yield')">CutYield<xsl:value-of select="$by"/></xsl:when>
        <xsl:when test="$n = 'density' or $n = 'oil_density'">StdLiquidDensity</xsl:when>
        <xsl:when test="$n = 'api_gravity'">API_Gravity</xsl:when>
        <xsl:when test="$n = 'sulphur' or $n = 'total_sulphur'">SulfurByWt</xsl:when>
        <xsl:when test="$n = 'mercaptan_sulphur'">MercaptanSulfurByWt</xsl:when>
        <xsl:when test="$n = 'hydrogen_sulphide'">HydrogenSulfideByWt</xsl:when>
        <xsl:when test="$n = 'nitrogen' or $n = 'total_nitrogen'">NitrogenByWt</xsl:when>
        <xsl:when test="$n = 'basic_nitrogen'">BasicNitrogenByWt</xsl:when>
        <xsl:when test="$n = 'hydrogen'">HydrogenByWt</xsl:when>
        <xsl:when test="$n = 'carbon'">CarbonByWt</xsl:when>
        <xsl:when test="$n = 'total_acid_number' or $n = 'acid_number'">TotalAcidNumber</xsl:when>
        <xsl:when test="$n = 'kinematic_viscosity' or $n = 'viscosity'">KinematicViscosity</xsl:when>
        <xsl:when test="$n = 'reid_vapour_pressure'">RVP</xsl:when>
        <xsl:when test="$n = 'pour_point'">PourPoint</xsl:when>
        <xsl:when test="$n = 'cloud_point'">CloudPoint</xsl:when>
        <xsl:when test="$n = 'freezing_point' or $n = 'freeze_point'">FreezePoint</xsl:when>
        <xsl:when test="$n = 'aniline_point'">AnilinePoint</xsl:when>
        <xsl:when test="$n = 'flash_point'">FlashPoint</xsl:when>
        <xsl:when test="$n = 'smoke_point'">SmokePt</xsl:when>
        <xsl:when test="$n = 'cetane_index'">CetaneIndex</xsl:when>
        <xsl:when test="$n = 'research_octane_number' or $n = 'ron'">RONClear</xsl:when>
        <xsl:when test="$n = 'motor_octane_number' or $n = 'mon'">MONClear</xsl:when>
        <xsl:when test="$n = 'paraffins'">Paraffins<xsl:value-of select="$by"/></xsl:when>
        <xsl:when test="$n = 'naphthenes'">Naphthenes<xsl:value-of select="$by"/></xsl:when>
        <xsl:when test="$n = 'aromatics'">Arom<xsl:value-of select="$by"/></xsl:when>
        <xsl:when test="$n = 'naphthalenes'">NaphthalenesByVol</xsl:when>
        <xsl:when test="$n = 'wax' or $n = 'wax_content'">WaxContent</xsl:when>
        <xsl:when test="$n = 'asphaltenes'">AsphalteneByWt</xsl:when>
        <xsl:when test="$n = 'micro_carbon_residue'">MicroCarbonResidueByWt</xsl:when>
        <xsl:when test="$n = 'conradson_carbon_residue'">ConradsonCarbonByWt</xsl:when>
        <xsl:when test="$n = 'vanadium'">VanadiumByWt</xsl:when>
        <xsl:when test="$n = 'nickel'">NickelByWt</xsl:when>
        <xsl:when test="$n = 'iron'">IronByWt</xsl:when>
        <xsl:when test="$n = 'sodium'">SodiumByWt</xsl:when>
        <xsl:when test="$n = 'calcium'">CalciumByWt</xsl:when>
        <xsl:when test="$n = 'salt' or $n = 'salt_content'">SaltByWt</xsl:when>
        <xsl:when test="$n = 'water' or $n = 'water_content'">WaterByWt</xsl:when>
        <xsl:otherwise><xsl:value-of select="name()"/></xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:element name="{$host}">
      <xsl:apply-templates select="@*|node()"/>
    </xsl:element>
  </xsl:template>

  <!-- The sheet's unit words as the host's unit table spells them. -->
  <xsl:template match="@Unit">
    <xsl:attribute name="Unit">
      <xsl:choose>
        <xsl:when test=". = 'mass%' or . = 'mass %'">wt %</xsl:when>
        <xsl:when test=". = 'volume%' or . = 'volume %'">vol %</xsl:when>
        <xsl:when test=". = 'Percentage'">%</xsl:when>
        <xsl:when test=". = 'mm²/s'">mm2/s</xsl:when>
        <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
      </xsl:choose>
    </xsl:attribute>
  </xsl:template>

  <!-- Statoil2LoadAndParse writes the distillation basis as "mass%" or "vol%". -->
  <xsl:template match="@CompBasis">
    <xsl:attribute name="CompBasis">
      <xsl:choose>
        <xsl:when test=". = 'mass%'">wt %</xsl:when>
        <xsl:when test=". = 'vol%'">vol %</xsl:when>
        <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
      </xsl:choose>
    </xsl:attribute>
  </xsl:template>

  <!-- Light-end and GC component names as host component labels, which are upper case. -->
  <xsl:template match="Component/@Label">
    <xsl:variable name="l" select="translate(normalize-space(.), $lower, $upper)"/>
    <xsl:attribute name="Label">
      <xsl:choose>
        <xsl:when test="$l = 'I-BUTANE' or $l = 'ISO-BUTANE'">ISOBUTANE</xsl:when>
        <xsl:when test="$l = 'I-PENTANE' or $l = 'ISO-PENTANE'">ISOPENTANE</xsl:when>
        <xsl:when test="$l = 'NEOPENTANE' or $l = 'NEO-PENTANE'">2,2-DIMETHYL-PROPANE</xsl:when>
        <xsl:when test="$l = 'HYDROGEN SULPHIDE'">HYDROGEN-SULFIDE</xsl:when>
        <xsl:when test="$l = 'CARBON DIOXIDE'">CARBON-DIOXIDE</xsl:when>
        <xsl:otherwise><xsl:value-of select="$l"/></xsl:otherwise>
      </xsl:choose>
    </xsl:attribute>
  </xsl:template>
</xsl:stylesheet>
